using System;
using System.Drawing;
using System.Threading.Tasks;

namespace Container.HelpControl
{
    /// <summary>
    /// Holds what the help screen shows: logo, version and the last licence state reported by the
    /// licence controller; runs the version check on request.
    /// </summary>
    public class HelpModel
    {
        private SystemInfo sysInfo = null;
        private Bitmap logo = null;
        private NewVersionChecker versionChecker = null;

        public HelpModel(SystemInfo sysInfo, Bitmap logo, NewVersionChecker versionChecker)
        {
            this.sysInfo = sysInfo;
            this.logo = logo;
            this.versionChecker = versionChecker;
        }

        /// <summary>
        /// Raised on the licence controller's thread after each licence event.
        /// </summary>
        public event Action LicenseChanged;

        public LicenseController.LicenseType LicenseType { get; private set; }

        public DateTime LicenseExpireDateTime { get; private set; }

        /// <summary>
        /// False once the controller has disallowed processing.
        /// </summary>
        public bool IsLicenseValid { get; private set; }

        public Bitmap GetLogo()
        {
            return this.logo;
        }

        /// <summary>
        /// Version of the running program (the entry assembly).
        /// </summary>
        public string GetVersion()
        {
            return System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();
        }

        public Task<VersionCheckInfo> CheckForNewVersionAsync()
        {
            return this.versionChecker.CheckForNewVersionAsync();
        }

        public void licenseController_ProcessingAllowed(object sender, LicenseEventArgs e)
        {
            this.SetLicense(e.LicenseInfo, true);
        }

        public void licenseController_ProcessingDisallowed(object sender, LicenseEventArgs e)
        {
            this.SetLicense(e.LicenseInfo, false);
        }

        private void SetLicense(LicenseInfo licenseInfo, bool isValid)
        {
            Utils.Logger.Trace("HelpModel.SetLicense {0} valid: {1}", licenseInfo.LoggableName, isValid);
            this.LicenseType = licenseInfo.LicenseType;
            this.LicenseExpireDateTime = licenseInfo.ExpireDateTime;
            this.IsLicenseValid = isValid;
            this.LicenseChanged?.Invoke();
        }
    }
}
