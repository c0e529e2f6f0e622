/*
 * Shows a picker for the backup destination type and hands the choice to the presenter for that
 * type. Local and Dropbox each have their own presenter; any other type is logged and rejected
 * with InvalidOperationException.
 */
namespace Container.Presenters
{
    using System;

    /// <summary>
    /// Backup destination type selection
    /// </summary>
    public class AddBackupDestinationPresenter : IRunnable
    {
        Views.Interfaces.IAddBackupDestinationView view = null;

        public AddBackupDestinationPresenter(Models.Interfaces.IAddBackupDestinationModel model, Views.Interfaces.IAddBackupDestinationView view,
            object parentView, IRunnable addLocalBackupDestinationPresenter, IRunnable addDropboxBackupDestinationPresenter)
        {
            // The view is initialized with the model's static data before the selection handler is
            // attached.
            view.Initialize(model.GetStaticData(), parentView);
            this.view = view;

            this.view.BackupDestinationTypeSelected += (type) =>
                {
                    if (type == Services.BackupEngine.BackupDestinations.BackupDestinationType.Local)
                    {
                        addLocalBackupDestinationPresenter.Run();
                    }
                    else if (type == Services.BackupEngine.BackupDestinations.BackupDestinationType.Dropbox)
                    {
                        addDropboxBackupDestinationPresenter.Run();
                    }
                    else
                    {
                        // The exception leaves through the event handler, so it reaches whatever
                        // code raised BackupDestinationTypeSelected.
                        string unknownTypeMessage = string.Format("No presenter for {0} destination", type);
                        Utils.Logger.Error(unknownTypeMessage);
                        throw new InvalidOperationException(unknownTypeMessage);
                    }
                };
        }

        /// <summary>
        /// The view must also implement ICommonView; otherwise the as-cast yields null and the call
        /// throws NullReferenceException.
        /// </summary>
        public void Run()
        {
            (this.view as Views.Interfaces.ICommonView).ShowView(true);
        }
    }
}
