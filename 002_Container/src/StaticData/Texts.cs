namespace Container.StaticData
{
    /// <summary>
    /// User-facing strings in plain English; products override what they name differently.
    /// </summary>
    public class Texts : ITexts
    {
        /// <summary>
        /// ConfigConverterBase gives this name to the destination it makes from the old backup
        /// folder.
        /// </summary>
        public string DefaultLocalBackupName
        {
            get
            {
                return "Local backup";
            }
        }

        /// <summary>
        /// A format string with one placeholder: call it through string.Format with exactly one
        /// argument. Any other brace added to the text must be doubled.
        /// </summary>
        public string RemoveBackupDestinationConfirmationF
        {
            get
            {
                return "Do you really want to remove the backup destination \"{0}\"?";
            }
        }

        public string RemoveBackupDestinationConfirmationCaption
        {
            get
            {
                return "Remove backup destination";
            }
        }

        public string OKButton
        {
            get
            {
                return "OK";
            }
        }

        public string AddButton
        {
            get
            {
                return "Add";
            }
        }

        public string CancelButton
        {
            get
            {
                return "Cancel";
            }
        }

        public string VerifyAccessCheckBox
        {
            get
            {
                return "Verify access";
            }
        }

        public string TestNowButton
        {
            get
            {
                return "Test now";
            }
        }

        public string LocalBackupDestinationButton
        {
            get
            {
                return "Local";
            }
        }

        public string DropboxBackupDestinationButton
        {
            get
            {
                return "Dropbox";
            }
        }

        public string CantFindFavouriteCloudProviderLabel
        {
            get
            {
                return "Can't find your cloud provider?";
            }
        }

        public string AddBackupDestinationHeaderText
        {
            get
            {
                return "Add backup destination";
            }
        }

        /// <summary>
        /// Ends in a slash so that, put before DropboxDefaultChangeablePath, the two read
        /// "Dropbox/Backup".
        /// </summary>
        public string DropboxFixedPath
        {
            get
            {
                return "Dropbox/";
            }
        }

        /// <summary>
        /// Only this member is virtual. The others can be changed in a derived class only by
        /// implementing ITexts again with new members.
        /// </summary>
        public virtual string DropboxDefaultChangeablePath
        {
            get
            {
                return "Backup";
            }
        }

        /// <summary>
        /// Same text as ConnectToDropboxButton; they are separate members so either can change
        /// alone.
        /// </summary>
        public string ConnectToDropboxHeaderForm
        {
            get
            {
                return "Connect to Dropbox";
            }
        }

        public string ConnectToDropboxButton
        {
            get
            {
                return "Connect to Dropbox";
            }
        }

        public string ConnectedToDropboxSuccess
        {
            get
            {
                return "Connected to Dropbox. Press OK to continue.";
            }
        }

        public string AlreadyConnectedToDropboxButton
        {
            get
            {
                return "Connected to Dropbox";
            }
        }

        public string AddDropboxBackupDestinationFormHeader
        {
            get
            {
                return "Add Dropbox backup destination";
            }
        }

        public string DropboxBackupDestinationNameLabel
        {
            get
            {
                return "Name:";
            }
        }

        public string DropboxDefaultName
        {
            get
            {
                return "Dropbox backup";
            }
        }

        public string DropboxPathLabel
        {
            get
            {
                return "Path:";
            }
        }

        public string AccessibilityTesterHeaderForm
        {
            get
            {
                return "Testing access";
            }
        }

        public string AccessibilityTestInProgress
        {
            get
            {
                return "Testing access to the backup destination...";
            }
        }

        public string AccessibilityTestSuccess
        {
            get
            {
                return "The backup destination is accessible.";
            }
        }

        public string AccessibilityTestFailure
        {
            get
            {
                return "The backup destination is not accessible.";
            }
        }
    }
}
