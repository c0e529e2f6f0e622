/*
 * Two exception types: one carrying a message for missing browser input, one with none.
 */
using System;

namespace TalraRex
{
    public class NoBrowserInputException : Exception
    {
        public NoBrowserInputException(string message) : base(message)
        { }
    }

    public class MissingScopeException : Exception
    {
        public MissingScopeException() : base() { }
    }
}
