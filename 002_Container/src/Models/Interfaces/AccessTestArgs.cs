/*
 * Carries one destination to an access-test handler, which writes the outcome into Result; Result
 * defaults to false.
 */
using Container.Services.BackupEngine.BackupDestinations;

namespace Container.Models.Interfaces
{
    public class AccessTestArgs
    {
        public AccessTestArgs(IBackupDestination backupDestination)
        {
            BackupDestination = backupDestination;
        }
        public IBackupDestination BackupDestination { get; private set; }
        public bool Result { get; set; }
    }
}
