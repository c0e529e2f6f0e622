/*
 * Event arguments carrying one settable friendly message string to event handlers.
 */
using System;

namespace Container
{
    public class ErrorEventArgs2 : EventArgs
    {
        public string FriendlyMessage { get; set; }
    }
}
