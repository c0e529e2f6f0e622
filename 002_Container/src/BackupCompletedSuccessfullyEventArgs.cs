/*
 * Event arguments carrying one byte count, set once by the constructor and read-only to every
 * other class.
 */
using System;

namespace Container
{
    class BackupCompletedSuccessfullyEventArgs : EventArgs
    {
        public long BackedBytesOnTheLastRun { get; private set; }

        public BackupCompletedSuccessfullyEventArgs(long backedBytesOnTheLastRun)
        {
            BackedBytesOnTheLastRun = backedBytesOnTheLastRun;
        }
    }
}
