/*
 * Settings model made of two one-way relays. ChangeBackupPeriod raises BackupPeriodChanged for
 * whoever applies the new period. BackupPeriodModified raises BackupPeriodMod when the period was
 * changed elsewhere. GetCurrentBackupPeriod reads the config itself.
 */
using System;
using Container.Models.Interfaces;
using Container.StaticData;
using Container.Services.Config;

namespace Container.Models
{
    public class SettingsModel : ISettingsModel, ISettingsModelIn, ISettingsModelOut
    {
        private SystemInfo sysInfo = null;

        public SettingsModel(SystemInfo sysInfo)
        {
            this.sysInfo = sysInfo;
        }

        public event Action<TimeSpan> BackupPeriodMod;
        public event Action<TimeSpan> BackupPeriodChanged;

        public void ChangeBackupPeriod(TimeSpan newBackupPeriod)
        {
            if (BackupPeriodChanged != null)
                BackupPeriodChanged(newBackupPeriod);
        }

        public TimeSpan GetCurrentBackupPeriod()
        {
            // Value throws InvalidOperationException if the config's nullable period has never
            // been set.
            return sysInfo.Config.BackupPeriod.Value;
        }

        public void BackupPeriodModified(TimeSpan backupPeriod)
        {
            if (BackupPeriodMod != null)
                BackupPeriodMod(backupPeriod);
        }
    }
}
