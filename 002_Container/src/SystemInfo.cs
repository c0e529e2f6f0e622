/*
 * Bundles the services, configuration, UI texts, links and custom settings view that the
 * application's components share, as public fields with no logic. LicenseController, for one,
 * keeps its encrypted record in Config.SystemProp.
 */
using System.Windows.Forms;
using Container.Services.BackupEngine;
using Container.Services.Config;
using Container.Services.FirstRunner;
using Container.StaticData;

namespace Container
{
    public class SystemInfo
    {
        /// <summary>
        /// Every field starts as null, or as zero for AppCode, until other code assigns it.
        /// </summary>
        public BackupEngine BackupController;

        public ConfigConverterBase ConfigConverter;

        public ConfigPropsDefaulter ConfigPropsDefaulter;

        public IFirstRunner FirstRunner;

        public IConfigProps Config;

        public IStaticData StaticData;

        public string[] Args;

        public string BalloonTitle;

        public string BalloonStillRunningText;

        public string AboutWebsiteCaption;

        public string UpdateVersionLink;

        public string AboutWebsiteLink;

        public string MainFormText;

        public string CopyrightText;

        public string LicenseExpiredActionMessage;

        public string BuyLink;

        public string ContactSupportLink;

        public string GiveFeedbackLink;

        public string DeployUrl;

        public string AppId;

        public int AppCode;

        public UserControl CustomSettingsView;

        public IRunnable CustomSettingsPresenter;

        public string OnlineKBLink;

        public string BackupToCloudLink;

        public string CustomSettingsGroupBoxName;

        public SizeProperties SizeProperties;
    }
}
