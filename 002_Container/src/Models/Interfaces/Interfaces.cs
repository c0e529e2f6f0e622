using System;
using Container.Services.BackupEngine.BackupDestinations;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Container.StaticData;

namespace Container.Models.Interfaces
{
    public interface IAddBackupDestinationModel
    {
        IStaticData GetStaticData();
    }
    /// <summary>
    /// Events a host subscribes to for carrying out add and test requests.
    /// </summary>
    public interface IAddLocalBackupDestinationModelIn
    {
        event Action<LocalBackupDestination> AddLocalBackupDestination;
        event Action<AccessTestArgs> TestAccessibilityRequired;
    }

    /// <summary>
    /// Both sides of the add-local model; the host keeps it and hands out the narrower views.
    /// </summary>
    public interface IAddLocalBackupDestinationModel : IAddLocalBackupDestinationModelIn, IAddLocalBackupDestinationModelOut
    {
    }

    /// <summary>
    /// What the add-local presenter may call; it never edits the collection directly.
    /// </summary>
    public interface IAddLocalBackupDestinationModelOut
    {
        void AddNewLocalBackupDestination(LocalBackupDestination lbd);
        bool TestAccessibility(IBackupDestination backupDestination);
        ICollection<IBackupDestination> GetBackupDestinations();
        string GetDefaultName();
    }

    /// <summary>
    /// What the add-Dropbox presenter may call.
    /// </summary>
    public interface IAddDropboxBackupDestinationModelOut
    {
        void AddNewDropboxBackupDestination(DropboxBackupDestination dbd);
        int GetNewBackupDestinationID();
        ITexts GetTexts();
        string GetDropboxFixedPath();
        string GetDropboxChangeablePath();
        string GetDefaultName();
    }

    /// <summary>
    /// Host side of the add-Dropbox model; the model adds to the config itself, so nothing is
    /// relayed.
    /// </summary>
    public interface IAddDropboxBackupDestinationModelIn
    {
    }

    /// <summary>
    /// Both sides of the add-Dropbox model, as the presenter takes it.
    /// </summary>
    public interface IAddDropboxBackupDestinationModel : IAddDropboxBackupDestinationModelIn, IAddDropboxBackupDestinationModelOut
    {
    }

    /// <summary>
    /// Both sides of the destinations model; the host keeps it and hands out the narrower views.
    /// </summary>
    public interface IBackupDestinationsModel : IBackupDestinationsModelIn, IBackupDestinationsModelOut
    {
    }

    /// <summary>
    /// Host side: it performs removals and reports the new list back.
    /// </summary>
    public interface IBackupDestinationsModelIn
    {
        event Action<IBackupDestination> BackupDestinationRemovalRequired;

        void BackupDestinationsChanged(ReadOnlyCollection<IBackupDestination> dests);
    }

    /// <summary>
    /// Presenter side: it requests removal and listens for the refreshed list.
    /// </summary>
    public interface IBackupDestinationsModelOut
    {
        void RemoveBackupDestination(IBackupDestination backupDestinationToRemove);
        ReadOnlyCollection<IBackupDestination> GetBackupDestinations();
        event Action<ReadOnlyCollection<IBackupDestination>> BackupDestinationsChanged;
    }

    /// <summary>
    /// Joins both sides; BackupPeriodChanged carries period requests out to subscribers.
    /// </summary>
    public interface ISettingsModel : ISettingsModelIn, ISettingsModelOut
    {
        void ChangeBackupPeriod(TimeSpan newBackupPeriod);
        event Action<TimeSpan> BackupPeriodChanged;
    }
    /// <summary>
    /// Host side: a period changed elsewhere is reported in and raised as BackupPeriodMod.
    /// </summary>
    public interface ISettingsModelIn
    {
        void BackupPeriodModified(TimeSpan backupPeriod);
        event Action<TimeSpan> BackupPeriodMod;
    }
    public interface ISettingsModelOut
    {
        TimeSpan GetCurrentBackupPeriod();
    }
    /// <summary>
    /// Name of the group box that hosts custom settings.
    /// </summary>
    public interface ICustomSettingsModel
    {
        string CustomSettingsGroupName { get; }
    }
}
