using System.Collections.ObjectModel;
using Container.Services.BackupEngine.BackupDestinations;
using Container.StaticData;

namespace Container.Services.Config
{
    /// <summary>
    /// Fills the settings that must have a value before the main window is built. Backup and
    /// version-check times stay unset; their readers default them.
    /// </summary>
    public class ConfigPropsDefaulter
    {
        public void SetDefaults(IConfigProps configProps, IStaticData staticData)
        {
            if (configProps.BackupPeriod == null)
            {
                configProps.BackupPeriod = staticData.DefaultBackupPeriod;
            }

            if (configProps.VersionCheckPeriod == null)
            {
                configProps.VersionCheckPeriod = staticData.DefaultVersionCheckPeriod;
            }

            if (configProps.BackupDestinations == null)
            {
                configProps.BackupDestinations = new ObservableCollection<IBackupDestination>();
            }
        }
    }
}
