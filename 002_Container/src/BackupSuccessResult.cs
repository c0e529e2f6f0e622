/*
 * Holds one byte count fixed at construction; outside code can read it but not change it.
 */
namespace Container
{
    class BackupSuccessResult
    {
        public long BackedBytesOnTheLastRun { get; private set; }

        public BackupSuccessResult(long backedBytesOnTheLastRun)
        {
            BackedBytesOnTheLastRun = backedBytesOnTheLastRun;
        }
    }
}
