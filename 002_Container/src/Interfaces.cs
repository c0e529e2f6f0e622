/*
 * Small presenter contracts shared across the container: IRunnable starts a presenter, and the
 * others add a Dropbox token getter, an awaitable accessibility test on a destination, and access
 * to a product's custom settings model and view.
 */
using Container.Models.Interfaces;
using Container.Services.BackupEngine.BackupDestinations;
using Container.Views.Interfaces;
using System.Threading.Tasks;

namespace Container
{
    public interface IRunnable
    {
        void Run();
    }
}

namespace Container.Presenters.Interfaces
{
    public interface IAccessibilityTesterPresenter
    {
        Task<bool> Run(IBackupDestination backupDestination, bool hideOnSuccess);
    }

    public interface IDropboxAuthPresenter : IRunnable
    {
        string GetAccessToken();
    }

    public interface ICustomSettingsPresenter : IRunnable
    {
        ICustomSettingsModel CustomSettingsModel { get; }
        ICustomSettingsView CustomSettingsView { get; }
    }
}
