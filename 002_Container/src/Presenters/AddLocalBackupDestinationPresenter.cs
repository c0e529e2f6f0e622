/*
 * Wires the add-local view to the model. A configured name and path become a
 * LocalBackupDestination, which is passed to the model. Access tests run the tester on a nameless
 * destination built from the remote path. Run opens the view with a default name that no existing
 * destination uses.
 */
using System;
using Container.Views.Interfaces;
using Container.Models.Interfaces;
using Container.Services.BackupEngine.BackupDestinations;
using Container.Presenters.Interfaces;

namespace Container.Presenters
{
    public class AddLocalBackupDestinationPresenter : IRunnable
    {
        private IAddLocalBackupDestinationView view = null;
        private IAddLocalBackupDestinationModelOut model = null;
        public AddLocalBackupDestinationPresenter(IAddLocalBackupDestinationModelOut model, IAddLocalBackupDestinationView view,
            IAccessibilityTesterPresenter accessibilityTesterPresenter)
        {
            this.view = view;
            this.model = model;
            
            this.view.BackupDestinationConfigured += (name, path) => 
                model.AddNewLocalBackupDestination(CreateDest(name, path));

            view.TestAccessibility += (AccessibilityTestArgs args) => 
            (args.Result) = accessibilityTesterPresenter.Run(CreateDest(String.Empty, args.RemotePath), args.HideOnSucces);
        }

        private LocalBackupDestination CreateDest(string name, string path)
        {
            // Each call builds a new ID provider over the model's current list, so the ID takes
            // account of destinations already added.
            return new LocalBackupDestination(new BackupDestinationIDProvider(model.GetBackupDestinations()).GetNewBackupDestinationID(),
                path, name, true);
        }
        public void Run()
        {
            var existingNames = new System.Collections.Generic.List<string>();
            foreach (var d in model.GetBackupDestinations())
            {
                existingNames.Add(d.Name);
            }
            // The local model returns its default name unchanged, so the name is made unique here,
            // against every existing destination's name.
            view.ShowView(global::Utils.UniqueNameCreator.GetUniqueName(existingNames, model.GetDefaultName()));
        }
    }
}
