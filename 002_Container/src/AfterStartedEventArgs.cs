/*
 * Event argument type with no data of its own, deriving directly from EventArgs.
 */
using System;

namespace Container
{
    public class AfterStartedEventArgs : EventArgs
    {
    }
}
