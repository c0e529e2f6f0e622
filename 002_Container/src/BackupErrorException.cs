/*
 * Exception whose Message is exactly the friendly text given to its constructor.
 */
using System;

namespace Container
{
    public class BackupErrorException : Exception
    {
        public BackupErrorException(string friendlyMessage)
            : base(friendlyMessage)
        {

        }
    }
}
