/*
 * Wires the add-Dropbox view to its model and to two helper presenters. Connecting runs the
 * Dropbox auth dialog and keeps the token it returns. A configured destination is built with that
 * token and handed to the model. Access tests run the tester on a temporary destination with an
 * empty name. All wiring happens in the constructor, and Run only shows the view.
 */
using System;
using Container.Models.Interfaces;
using Container.Presenters.Interfaces;
using Container.Views.Interfaces;
using Container.Services.BackupEngine.BackupDestinations;

namespace Container.Presenters
{
    public class AddDropboxBackupDestinationPresenter : IRunnable
    {
        private IAddDropboxBackupDestinationModel model = null;
        private IAddDropboxBackupDestinationView view = null;
        /// <summary>
        /// Token from the last auth run; it stays empty until the user connects, and each
        /// destination built afterwards carries its current value.
        /// </summary>
        private string AccessToken = String.Empty;

        public AddDropboxBackupDestinationPresenter(
            IAddDropboxBackupDestinationModel model, 
            IAddDropboxBackupDestinationView view, 
            object parentView,
            IDropboxAuthPresenter dropboxAuthPresenter,
            IAccessibilityTesterPresenter accessibilityTesterPresenter)
        {
            this.view = view;
            this.model = model;

            view.Initialize(model.GetTexts(), parentView, model.GetDropboxFixedPath(), model.GetDropboxChangeablePath());

            view.ConnectToDropbox += () =>
            {
                dropboxAuthPresenter.Run();
                this.AccessToken = dropboxAuthPresenter.GetAccessToken();
                // The connect button stays enabled only while no token is held, so an auth that
                // ends without a token lets the user try again.
                view.SetConnectToDropboxButtonState(String.IsNullOrEmpty(AccessToken));
            };

            view.BackupDestinationConfigured += (DropboxBackupDestinationParams args) =>
                model.AddNewDropboxBackupDestination(CreateDestination(args.FullDropboxPath, args.Name));

            view.TestAccessibility += (AccessibilityTestArgs args) => 
                (args.Result) = accessibilityTesterPresenter.Run(CreateDestination(args.RemotePath, String.Empty), args.HideOnSucces);
        }

        private DropboxBackupDestination CreateDestination(string fullPath, string name)
        {
            return new DropboxBackupDestination(fullPath, model.GetNewBackupDestinationID(), BackupDestinationType.Dropbox, name, AccessToken, true);
        }

        public void Run()
        {
            view.ShowView(model.GetDefaultName());
        }
    }
}
