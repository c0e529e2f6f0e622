/*
 * Two contracts that a product supplies to the container. IStaticData gives fixed default periods,
 * a Dropbox key, a help link, and a new temporary folder on each call. ITexts gives the captions
 * and messages that the backup-destination dialogs show, plus default names and Dropbox paths.
 */
using System;

namespace Container.StaticData
{
    public interface IStaticData
    {
        TimeSpan DefaultBackupPeriod { get; }
        TimeSpan DefaultVersionCheckPeriod { get; }
        ITexts Texts { get; }
        /// <summary>
        /// A method rather than a property, because each call creates a new folder; callers must
        /// keep the path they get.
        /// </summary>
        string PrepareTemporaryDirectory();
        string DropboxApiKey { get; }
        string EnableCloudBackupLink { get; }
    }

    public interface ITexts
    {
        string DefaultLocalBackupName { get; }

        string RemoveBackupDestinationConfirmationF { get; }
        string RemoveBackupDestinationConfirmationCaption { get; }

        string OKButton { get; }
        string AddButton { get; }
        string CancelButton { get; }

        string VerifyAccessCheckBox { get; }
        string TestNowButton { get; }

        string LocalBackupDestinationButton { get; }
        string DropboxBackupDestinationButton { get; }
        string CantFindFavouriteCloudProviderLabel { get; }

        string AddBackupDestinationHeaderText { get; }

        /// <summary>
        /// The add-Dropbox view receives this fixed part together with DropboxDefaultChangeablePath
        /// as the default of its editable part.
        /// </summary>
        string DropboxFixedPath { get; }
        string DropboxDefaultChangeablePath { get; }

        string ConnectToDropboxHeaderForm { get; }
        string ConnectToDropboxButton { get; }
        string ConnectedToDropboxSuccess { get; }
        string AlreadyConnectedToDropboxButton { get; }
        string AddDropboxBackupDestinationFormHeader { get; }
        string DropboxBackupDestinationNameLabel { get; }
        string DropboxDefaultName { get; }
        string DropboxPathLabel { get; }

        string AccessibilityTesterHeaderForm { get; }
        string AccessibilityTestInProgress { get; }
        string AccessibilityTestSuccess { get; }
        string AccessibilityTestFailure { get; }
    }
}
