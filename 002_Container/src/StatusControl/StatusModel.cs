using System;
using System.Linq;
using System.Threading.Tasks;
using Container.Services.BackupEngine;
using Container.Services.BackupEngine.BackupDestinations;
using Container.Services.Config;
using Utils;

namespace Container.StatusControl
{
    /// <summary>
    /// Status of the backup system. The schedule and the sizes live in the config, so they survive
    /// a restart; the engine reports through its events, mostly from background threads, and every
    /// change is passed on through Changed.
    /// </summary>
    public class StatusModel
    {
        private BackupEngine backupEngine = null;
        private IConfigProps config = null;
        /// <summary>
        /// The last friendly error; a stop keeps it as its reason.
        /// </summary>
        private string lastErrorMessage = string.Empty;
        /// <summary>
        /// Set by BackupSystemStopped, cleared by BackupSystemStarted.
        /// </summary>
        private bool stopped = false;

        public StatusModel(BackupEngine backupEngine, IConfigProps config)
        {
            this.backupEngine = backupEngine;
            this.config = config;
            this.SystemStatus = new SystemStatusText(SystemStatusText.SystemStatus.Stopped, string.Empty);

            this.backupEngine.BackupSystemStarted += this.backupEngine_BackupSystemStarted;
            this.backupEngine.BackupSystemStopped += this.backupEngine_BackupSystemStopped;
            this.backupEngine.BackupStarted += this.backupEngine_BackupStarted;
            this.backupEngine.BackupCompletedSuccessfully += this.backupEngine_BackupCompletedSuccessfully;
            this.backupEngine.ErrorOccured += this.backupEngine_ErrorOccured;

            // The free space shown follows the first local destination.
            this.config.BackupDestinationsChanged += this.RaiseChanged;
        }

        /// <summary>
        /// Raised after any change of the status, from whatever thread made it.
        /// </summary>
        public event Action Changed;

        /// <summary>
        /// Unset for a new user, whose first backup is then due at once.
        /// </summary>
        public DateTime NextBackupAt
        {
            get
            {
                return this.config.NextBackupAt ?? DefaultDateTime.Value;
            }
            set
            {
                this.config.NextBackupAt = value;
                this.RaiseChanged();
            }
        }

        /// <summary>
        /// DefaultDateTime.Value until the first successful backup.
        /// </summary>
        public DateTime LastBackupAt
        {
            get
            {
                return this.config.LastBackupAt ?? DefaultDateTime.Value;
            }
            set
            {
                this.config.LastBackupAt = value;
                this.RaiseChanged();
            }
        }

        public long BackedBytesOnTheLastRun
        {
            get
            {
                return this.config.BackedBytesOnTheLastRun ?? 0;
            }
        }

        /// <summary>
        /// Sum of the bytes of every successful run.
        /// </summary>
        public long TotalBytesCompleted
        {
            get
            {
                return this.config.TotalBytesCompleted ?? 0;
            }
        }

        public SystemStatusText SystemStatus { get; private set; }

        public bool BackupInProgress { get; private set; }

        /// <summary>
        /// Folder of the first local destination, or null when there is none.
        /// </summary>
        public string GetLocalBackupFolder()
        {
            var localBackupDestination = this.config.BackupDestinations.FirstOrDefault(d => d.Type == BackupDestinationType.Local) as LocalBackupDestination;
            return localBackupDestination == null ? null : localBackupDestination.FullPath;
        }

        /// <summary>
        /// Asks the engine for a backup now; it does nothing while one runs.
        /// </summary>
        public Task RunBackupNowAsync()
        {
            Logger.Trace("StatusModel.RunBackupNowAsync");
            return this.backupEngine.RunBackupAsync();
        }

        private void backupEngine_BackupSystemStarted(object sender, EventArgs e)
        {
            this.stopped = false;
            this.lastErrorMessage = string.Empty;
            this.SetSystemStatus(SystemStatusText.SystemStatus.Running);
        }

        private void backupEngine_BackupSystemStopped(object sender, EventArgs e)
        {
            this.stopped = true;
            this.SetSystemStatus(SystemStatusText.SystemStatus.Stopped);
        }

        private void backupEngine_BackupStarted(object sender, EventArgs e)
        {
            this.BackupInProgress = true;
            this.SetSystemStatus(SystemStatusText.SystemStatus.BackingUp);
        }

        private void backupEngine_BackupCompletedSuccessfully(object sender, BackupCompletedSuccessfullyEventArgs e)
        {
            Logger.Trace("StatusModel.backupEngine_BackupCompletedSuccessfully: {0} bytes", e.BackedBytesOnTheLastRun);
            this.config.BackedBytesOnTheLastRun = e.BackedBytesOnTheLastRun;
            this.config.TotalBytesCompleted = this.TotalBytesCompleted + e.BackedBytesOnTheLastRun;
            this.BackupInProgress = false;
            if (!this.stopped)
            {
                this.lastErrorMessage = string.Empty;
            }

            this.SetSystemStatus(SystemStatusText.SystemStatus.Running);
        }

        private void backupEngine_ErrorOccured(object sender, ErrorEventArgs2 e)
        {
            Logger.Trace("StatusModel.backupEngine_ErrorOccured: {0}", e.FriendlyMessage);
            this.BackupInProgress = false;
            if (!this.stopped)
            {
                this.lastErrorMessage = e.FriendlyMessage;
            }

            this.SetSystemStatus(SystemStatusText.SystemStatus.Error);
        }

        /// <summary>
        /// After the engine stopped backups, the status stays Stopped until it starts them again.
        /// </summary>
        private void SetSystemStatus(SystemStatusText.SystemStatus status)
        {
            this.SystemStatus = new SystemStatusText(this.stopped ? SystemStatusText.SystemStatus.Stopped : status, this.lastErrorMessage);
            this.RaiseChanged();
        }

        private void RaiseChanged()
        {
            if (this.Changed != null)
            {
                this.Changed();
            }
        }
    }
}
