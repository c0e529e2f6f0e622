/*
 * Connects the destinations list view to the model. Add runs the supplied add presenter, and
 * remove goes to the model. The view is filled once at construction and filled again whenever the
 * model reports a changed list.
 */
using Container.Services.BackupEngine.BackupDestinations;
using Container.Models.Interfaces;
using Container.Views.Interfaces;
using System.Collections.ObjectModel;

namespace Container.Presenters
{
    public class BackupDestinationsPresenter : IRunnable
    {
        IBackupDestinationsView view = null;
        public BackupDestinationsPresenter(IBackupDestinationsModelOut model, IBackupDestinationsView view, IRunnable addPresenter)
        {
            this.view = view;
            this.view.AddBackupDestination += () => addPresenter.Run();
            this.view.RemoveBackupDestination += (IBackupDestination b) => model.RemoveBackupDestination(b);

            // Filled before the change subscription, so the view shows the list even if no change
            // is ever reported.
            this.view.SetBackupDestinations(model.GetBackupDestinations());
            model.BackupDestinationsChanged += (ReadOnlyCollection<IBackupDestination> dests) =>
            {
                this.view.SetBackupDestinations(dests);
            };
        }

        public void Run()
        {
            this.view.ShowView();
        }
    }
}
