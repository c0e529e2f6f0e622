/*
 * Event arguments with a settable Exit flag that handlers can write to.
 */
using System;

namespace Container
{
    public class BeforeStartedEventArgs : EventArgs
    {
        public bool Exit { get; set; }
    }
}
