using System.Collections.ObjectModel;
using System.IO;
using Container.Services.BackupEngine.BackupDestinations;
using Container.Services.Config.Obsolete;
using Container.StaticData;
using Utils;

namespace Container.Services.Config
{
    /// <summary>
    /// Converts the settings of the old XML format (ConfigProvider, ../user.config) into the
    /// current config once. Products move their own old values in SpecificConvertV1_V2.
    /// </summary>
    public abstract class ConfigConverterBase
    {
        /// <summary>
        /// Version of the current config format; a config holding it needs no conversion.
        /// </summary>
        public const int CurrentConfigVersion = 2;

        /// <summary>
        /// Same file as ConfigProviderBase.SettingsFileName. It is checked without creating a
        /// provider, because the provider's constructor writes the file when it is missing.
        /// </summary>
        private const string OldSettingsFileName = "../user.config";

        /// <summary>
        /// Moves every value set in the old file, when there is one and the config has not been
        /// converted yet, and marks the config as converted.
        /// </summary>
        public void ConvertIfNecessary(IConfigProps configProps, ITexts texts)
        {
            if (configProps.ConfigVersion == null || configProps.ConfigVersion < CurrentConfigVersion)
            {
                if (File.Exists(OldSettingsFileName))
                {
                    Logger.Trace("ConfigConverterBase.ConvertIfNecessary: converting {0}", Path.GetFullPath(OldSettingsFileName));
                    this.ConvertV1_V2(configProps, texts);
                    this.SpecificConvertV1_V2(configProps);
                }

                configProps.ConfigVersion = CurrentConfigVersion;
            }
        }

        /// <summary>
        /// Moves the product's own old values; the old provider is read there.
        /// </summary>
        public abstract void SpecificConvertV1_V2(IConfigProps configV2);

        private void ConvertV1_V2(IConfigProps configV2, ITexts texts)
        {
            ConfigProvider v1Config = ConfigProvider.Instance;

            if (v1Config.NextBackupAt_IsSet())
                configV2.NextBackupAt = v1Config.NextBackupAt;
            if (v1Config.LastBackupAt_IsSet())
                configV2.LastBackupAt = v1Config.LastBackupAt;
            if (v1Config.SystemProp_IsSet())
                configV2.SystemProp = v1Config.SystemProp;
            if (v1Config.BackedBytesOnTheLastRun_IsSet())
                configV2.BackedBytesOnTheLastRun = v1Config.BackedBytesOnTheLastRun;
            if (v1Config.LastVersionCheckTime_IsSet())
                configV2.LastVersionCheckTime = v1Config.LastVersionCheckTime;
            if (v1Config.MinimizeNotificationShown_IsSet())
                configV2.MinimizeNotificationShown = v1Config.MinimizeNotificationShown;
            if (v1Config.CloseNotificationShown_IsSet())
                configV2.CloseNotificationShown = v1Config.CloseNotificationShown;
            if (v1Config.InstallId_IsSet())
                configV2.InstallId = v1Config.InstallId;
            if (v1Config.VersionCheckPeriod_IsSet())
                configV2.VersionCheckPeriod = v1Config.VersionCheckPeriod;
            if (v1Config.BackupPeriod_IsSet())
                configV2.BackupPeriod = v1Config.BackupPeriod;
            if (v1Config.CheckForNewVersion_IsSet())
                configV2.CheckForNewVersion = v1Config.CheckForNewVersion;

            // The old format held one backup folder; it becomes a local destination.
            if (v1Config.BackupDestination_IsSet())
            {
                if (configV2.BackupDestinations == null)
                {
                    configV2.BackupDestinations = new ObservableCollection<IBackupDestination>();
                }

                configV2.BackupDestinations.Add(new LocalBackupDestination(
                    new BackupDestinationIDProvider(configV2.BackupDestinations).GetNewBackupDestinationID(),
                    v1Config.BackupDestination,
                    texts.DefaultLocalBackupName,
                    true));
            }

            Logger.Trace("ConfigConverterBase.ConvertV1_V2: converted");
        }
    }
}
