using System.Threading.Tasks;
using Container.Models.Interfaces;
using Container.StatusControl;

namespace Container.Services.BackupEngine
{
    /// <summary>
    /// Public face of a backup engine: start and stop of the scheduled backups, a run on demand,
    /// the size of the backup and the models it reports to.
    /// </summary>
    public interface IBackupEngine
    {
        Task StartBackupOperationsAsync();
        void StopBackupOperationsDueInvalidLicense(string reason);
        Task<int> GetTotalBackupDirectorySizeMbsAsync();
        void SetSettingsModel(ISettingsModel model);
        void SetStatusModel(StatusModel model);
        Task RunBackupAsync();
    }
}
