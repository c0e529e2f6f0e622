/*
 * View contracts for the settings dialog and the backup-destination dialogs. Parent windows are
 * passed as plain objects. ICommonView gives the shared initialise-and-show pair, and the dialog
 * interfaces add setup methods and events that presenters subscribe to. The accessibility, Dropbox
 * and add-destination views take their texts from ITexts or IStaticData.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Container.StaticData;
using Container.Services.BackupEngine.BackupDestinations;
using System.Collections.ObjectModel;

namespace Container.Views.Interfaces
{
    public interface IAccessibilityTesterView : ICommonView
    {
        void Initialize(object parentObject, ITexts texts);

        void ShowTestInProgress();
        void ShowTestSuccess();
        void ShowTestFailure();
        void HideView();
    }

    public interface IAddBackupDestinationView : ICommonView
    {
        void Initialize(IStaticData staticData, object parentView);
        event Action<BackupDestinationType> BackupDestinationTypeSelected;
    }

    public interface IAddDropboxBackupDestinationView : ICommonView
    {
        void Initialize(ITexts texts, object parentView, string dropboxFixedPath, string defaultDropboxChangeablePath);
        /// <summary>
        /// Adds, beside ICommonView's ShowView(bool), an overload that takes the default name;
        /// AddDropboxBackupDestinationPresenter calls this one.
        /// </summary>
        void ShowView(string defaultName);
        event Action<DropboxBackupDestinationParams> BackupDestinationConfigured;
        /// <summary>
        /// true enables the connect button; the presenter passes true while it holds no token.
        /// </summary>
        void SetConnectToDropboxButtonState(bool enabled);
        event Action ConnectToDropbox;
        event Action<AccessibilityTestArgs> TestAccessibility;
    }

    public interface IAddLocalBackupDestinationView
    {
        void ShowView(string defaultName);
        /// <summary>
        /// Arguments are name, then path, matching AddLocalBackupDestinationPresenter's handler.
        /// </summary>
        event Action<string, string> BackupDestinationConfigured;
        event Action<AccessibilityTestArgs> TestAccessibility;
    }

    public interface IBackupDestinationsView
    {
        event Action<IBackupDestination> RemoveBackupDestination;
        event Action AddBackupDestination;
        void SetBackupDestinations(ReadOnlyCollection<IBackupDestination> backupDestinations);
        void ShowView();
    }

    public interface ICommonView
    {
        void Initialize(string headerText, object parent);
        /// <summary>
        /// isDialog defaults to true; DropboxAuthPresenter depends on a modal show, because the
        /// token is read only after ShowView returns.
        /// </summary>
        void ShowView(bool isDialog = true);
    }

    /// <summary>
    /// A product's own settings control, hosted by the settings view in its custom group box; the
    /// implementation must be a Control.
    /// </summary>
    public interface ICustomSettingsView
    {
    }

    public interface IDockable
    {
        void SetDockStyle(DockStyle docStyle);
    }

    public interface IDropboxAuthView : ICommonView
    {
        void Initialize(object parent, IStaticData staticData);
        event Action<string> AuthCompleted;
    }

    public interface ISettingsView
    {
        /// <summary>
        /// currentBackupPeriod is one of backupPeriods; when there are no product settings, control
        /// is null and the group name is empty.
        /// </summary>
        void Setup(List<string> backupPeriods, string currentBackupPeriod, string customSettingsGroupBoxName, ICustomSettingsView control);
        event Action ShowBackupDestinationsRequested;
        event Action<string> BackupPeriodChanged;
    }
}
