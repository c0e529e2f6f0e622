/*
 * Persisted settings and run statistics. Every value type is nullable, so an unset entry can be
 * told apart from a stored zero or false. Several properties have their own change event besides
 * INotifyPropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Container.Services.BackupEngine.BackupDestinations;

namespace Container.Services.Config
{
    public interface IConfigProps : INotifyPropertyChanged
    {
        int? ConfigVersion { get; set; }
        long? BackedBytesOnTheLastRun { get; set; }
        event Action BackedBytesOnTheLastRunChanged;
        DateTime? LastBackupAt { get; set; }
        event Action LastBackupAtChanged;
        DateTime? NextBackupAt { get; set; }
        event Action NextBackupAtChanged;
        long? TotalBytesCompleted { get; set; }
        event Action TotalBytesCompletedChanged;
        string SystemProp { get; set; }
        /// <summary>
        /// An ObservableCollection: code that adds to it, such as the add-Dropbox model and
        /// first-run setup, changes the config in place.
        /// </summary>
        ObservableCollection<IBackupDestination> BackupDestinations { get; set; }
        event Action BackupDestinationsChanged;
        TimeSpan? BackupPeriod { get; set; }
        event Action BackupPeriodChanged;
        bool? CloseNotificationShown { get; set; }
        bool? MinimizeNotificationShown { get; set; }
        bool? CheckForNewVersion { get; set; }
        /// <summary>
        /// FirstRunner sets this only when it is null or empty, to three lower-case hex digits.
        /// </summary>
        string InstallId { get; set; }
        DateTime? LastVersionCheckTime { get; set; }
        event Action LastVersionCheckTimeChanged;
        TimeSpan? VersionCheckPeriod { get; set; }
        event Action VersionCheckPeriodChanged;
        bool? FirstRunInitPerformed { get; set; }
        bool? UpdateToBetaVersion { get; set; }
    }
}
