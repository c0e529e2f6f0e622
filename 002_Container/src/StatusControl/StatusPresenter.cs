using Container.Services.Config;
using System.ComponentModel;
using System.Windows.Forms;
using Utils;
using System;
using System.IO;

namespace Container.StatusControl
{
    /// <summary>
    /// Joins the status model and view: "Run now" goes to the model, and every model change is
    /// shown whole, with sizes and times as text.
    /// </summary>
    public class StatusPresenter
    {
        private StatusModel model = null;
        private IStatusView view = null;

        public StatusPresenter(StatusModel model, StatusView view)
        {
            this.model = model;
            this.view = view;

            this.view.RunNowRequired += async () => await this.model.RunBackupNowAsync();
            this.model.Changed += this.ShowStatus;

            this.ShowStatus();
        }

        /// <summary>
        /// Runs on the thread that changed the model; the view moves each change to its UI thread.
        /// </summary>
        private void ShowStatus()
        {
            SystemStatusText systemStatus = this.model.SystemStatus;
            bool stopped = systemStatus.Status == SystemStatusText.SystemStatus.Stopped;

            this.view.SetSystemStatusText(systemStatus);
            // No backup is asked for while one runs or while the backup system is stopped (before
            // the first licence check and after a refused one).
            this.view.SetButtonEnabled(!stopped && !this.model.BackupInProgress);

            DateTime lastBackupAt = this.model.LastBackupAt;
            this.view.SetLastBackupText(lastBackupAt == DefaultDateTime.Value ? "Never" : lastBackupAt.ToString("g"));

            DateTime nextBackupAt = this.model.NextBackupAt;
            if (stopped)
            {
                this.view.SetNextBackupText("Not scheduled");
            }
            else if (nextBackupAt <= DateTime.Now)
            {
                this.view.SetNextBackupText("Now");
            }
            else
            {
                this.view.SetNextBackupText(nextBackupAt.ToString("g"));
            }

            this.view.SetBackedOnTheLastRunSize(SizeUtils.SizeSuffix(this.model.BackedBytesOnTheLastRun));
            this.view.SetCompletedSizeTotal(SizeUtils.SizeSuffix(this.model.TotalBytesCompleted));
            this.view.SetFreeOnDiskSize(this.GetFreeOnDiskText());
        }

        /// <summary>
        /// Free space on the drive of the first local destination; "-" when there is none or its
        /// drive is not there (e.g. an unplugged external disk).
        /// </summary>
        private string GetFreeOnDiskText()
        {
            string folder = this.model.GetLocalBackupFolder();
            if (string.IsNullOrEmpty(folder))
            {
                return "-";
            }

            try
            {
                return SizeUtils.SizeSuffix(new DriveInfo(Path.GetPathRoot(folder)).AvailableFreeSpace);
            }
            catch (Exception ex)
            {
                Logger.Warn("StatusPresenter.GetFreeOnDiskText: {0}: {1}", folder, ex.Message);
                return "-";
            }
        }
    }
}
