/*
 * Abstract contract for mapping an exception to a friendly message through a bool result and an
 * out string.
 */
using System;

namespace Container
{
    public abstract class BackupExceptionDetector
    {
        public abstract bool TryGetFriendlyMessage(Exception ex, out string friendlyMessage);
    }
}
