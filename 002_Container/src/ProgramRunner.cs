using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Container.Services.Config;
using Container.Services.FirstRunner;
using Utils;

namespace Container
{
    /// <summary>
    /// Starts a product: asks it for its SystemInfo, allows one running copy per AppId, prepares
    /// the settings, wires the licence, the backup engine and the version check to the main
    /// window and runs it.
    /// </summary>
    public class ProgramRunner
    {
        /// <summary>
        /// A private message number (WM_APP + 1) for where user32 is missing, as under Mono.
        /// </summary>
        private const int PrivateShowFirstInstanceMessage = 0x8001;

        private static readonly IntPtr HWND_BROADCAST = new IntPtr(0xffff);

        /// <summary>
        /// The message a second start sends the first one to show its window. Run registers it
        /// for the AppId; until then, and where user32 is missing, it is a private number.
        /// </summary>
        public static int WM_SHOWFIRSTINSTANCE { get; private set; } = PrivateShowFirstInstanceMessage;

        /// <summary>
        /// Raised first in Run; handlers fill the SystemInfo.
        /// </summary>
        public event EventHandler<InitInfoEventArgs> InitInfoRequired;

        /// <summary>
        /// A handler that sets Exit ends the start.
        /// </summary>
        public event EventHandler<BeforeStartedEventArgs> BeforeStarted;

        /// <summary>
        /// Raised when the main window is built, before it runs.
        /// </summary>
        public event EventHandler<AfterStartedEventArgs> AfterStarted;

        /// <summary>
        /// Returns when the main window closes, or at once when another copy is running.
        /// </summary>
        public void Run()
        {
            Logger.Trace("ProgramRunner.Run begin");

            // Before any control is made, the InitInfoRequired handlers' too.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            var sysInfo = new SystemInfo();
            this.InitInfoRequired?.Invoke(this, new InitInfoEventArgs() { Info = sysInfo });

            var beforeStartedEventArgs = new BeforeStartedEventArgs();
            this.BeforeStarted?.Invoke(this, beforeStartedEventArgs);
            if (beforeStartedEventArgs.Exit)
            {
                Logger.Trace("ProgramRunner.Run: exit requested before start");
                return;
            }

            WM_SHOWFIRSTINSTANCE = RegisterShowFirstInstanceMessage("WM_SHOWFIRSTINSTANCE|" + sysInfo.AppId);

            bool createdNew;
            using (var mutex = new Mutex(false, sysInfo.AppId, out createdNew))
            {
                if (!createdNew)
                {
                    Logger.Trace("ProgramRunner.Run: another copy is running; asking it to show its window");
                    PostShowFirstInstance();
                    return;
                }

                if (sysInfo.ConfigConverter != null)
                {
                    sysInfo.ConfigConverter.ConvertIfNecessary(sysInfo.Config, sysInfo.StaticData.Texts);
                }

                (sysInfo.ConfigPropsDefaulter ?? new ConfigPropsDefaulter()).SetDefaults(sysInfo.Config, sysInfo.StaticData);

                if (sysInfo.Config.FirstRunInitPerformed != true)
                {
                    (sysInfo.FirstRunner ?? new FirstRunner(sysInfo.Config, sysInfo.StaticData)).Run().Wait();
                }

                // Hooked before MainForm's constructor starts the checking. The checks raise both
                // events on the licence thread; a key entered in the licence dialog raises
                // ProcessingAllowed on the UI thread. The engine's loop starts on that thread.
                var licenseController = new LicenseController(sysInfo);
                licenseController.ProcessingAllowed += (o, e) => sysInfo.BackupController.StartBackupOperationsAsync();
                licenseController.ProcessingDisallowed += (o, e) => sysInfo.BackupController.StopBackupOperationsDueInvalidLicense(sysInfo.LicenseExpiredActionMessage);

                var versionChecker = new NewVersionChecker(
                    sysInfo.DeployUrl,
                    sysInfo.Config.LastVersionCheckTime ?? DefaultDateTime.Value,
                    sysInfo.Config.VersionCheckPeriod.Value,
                    sysInfo.AppCode,
                    sysInfo);
                versionChecker.LicenseRequestor = () => licenseController.GetLicenseInfo().LicenseType;
                versionChecker.BackupDirectorySizeMbsRequestorAsync = sysInfo.BackupController.GetTotalBackupDirectorySizeMbsAsync;

                var mainForm = new MainForm(sysInfo, sysInfo.BackupController, licenseController, versionChecker);

                this.AfterStarted?.Invoke(this, new AfterStartedEventArgs());

                Application.Run(mainForm);

                licenseController.StopChecking();
            }

            Logger.Trace("ProgramRunner.Run end");
        }

        private static int RegisterShowFirstInstanceMessage(string messageName)
        {
            try
            {
                return (int)RegisterWindowMessage(messageName);
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                Logger.Trace("ProgramRunner: no user32; private show message {0}", PrivateShowFirstInstanceMessage);
                return PrivateShowFirstInstanceMessage;
            }
        }

        private static void PostShowFirstInstance()
        {
            try
            {
                PostMessage(HWND_BROADCAST, WM_SHOWFIRSTINSTANCE, IntPtr.Zero, IntPtr.Zero);
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                Logger.Trace("ProgramRunner: no user32; the first copy is not asked to show its window");
            }
        }

        [DllImport("user32", CharSet = CharSet.Unicode)]
        private static extern uint RegisterWindowMessage(string lpString);

        [DllImport("user32")]
        private static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);
    }
}
