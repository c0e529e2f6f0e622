using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Container;
using Container.Services.BackupEngine.BackupDestinations;
using Container.Services.Config;
using TalraRex.Config;
using Xunit;

namespace TalraRex.Tests
{
    /// <summary>
    /// Jobs 1, 4, 5, 6, 12 and 16 from the program's own start (Program.Main) in a home of its own,
    /// against the Slack stand-in and the stand-in browser.
    /// </summary>
    public class ProgramTests : IDisposable
    {
        private static readonly string[] UserFolders = { "HOME", "XDG_CONFIG_HOME", "XDG_DATA_HOME" };

        private readonly string home = Path.Combine(Path.GetTempPath(), "ProgramTests_" + Guid.NewGuid().ToString("N"));
        private readonly string[] oldUserFolders = UserFolders.Select(Environment.GetEnvironmentVariable).ToArray();
        private readonly Process slack;

        public ProgramTests()
        {
            Directory.CreateDirectory(this.home);
            Environment.SetEnvironmentVariable("HOME", this.home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(this.home, ".config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(this.home, ".local", "share"));
            string listening;
            this.slack = StandIns.StartServer("slack_standin.py", out listening, Path.Combine(StandIns.Stubs, "slack_workspace.json"), "0");
            Environment.SetEnvironmentVariable("SLACK_URL", listening.Split(' ').Last());
            StandIns.UseBrowser(Path.Combine(this.home, "browser.log"));
        }

        public void Dispose()
        {
            StandIns.Stop(this.slack);
            for (int i = 0; i < UserFolders.Length; i++)
            {
                Environment.SetEnvironmentVariable(UserFolders[i], this.oldUserFolders[i]);
            }

            Directory.Delete(this.home, true);
        }

        [Fact]
        public void StartShowsTheWindowBacksUpAtOnceHidesToTheTrayAndExits()
        {
            Thread program = StartProgram();
            MainForm form = WaitFor(() => Application.OpenForms.OfType<MainForm>().FirstOrDefault(), f => f != null);

            Assert.Equal("TalraRex", OnUi(form, () => form.Text));
            Assert.Equal(new Size(440, 270), OnUi(form, () => form.Size));
            Assert.Equal(new[] { "Status", "Settings", "Help" }, OnUi(form, () => form.mainTabControl.TabPages.Cast<TabPage>().Select(t => t.Text).ToArray()));
            Assert.Equal(new[] { MainForm.ShowApplicationText, MainForm.ExitText }, OnUi(form, () => TrayItems(form).Select(i => i.Text).ToArray()));

            // The trial starts at the first check and lets the first backup run at once.
            string lastBackup = WaitFor(() => OnUi(form, () => Label(form, "lastBackupValueLabel")), t => t != "Never");
            Assert.NotEqual("Never", lastBackup);
            Assert.Equal("Running", OnUi(form, () => Label(form, "stateValueLabel")));

            // The Help tab: copyright, website link, version, the trial's licence line, knowledge base link, logo.
            Assert.Equal(
                new[] { "TalraRex © Obladex", "www.vendor.example", "Version " + Assembly.GetEntryAssembly().GetName().Version,
                    "License: Trial, valid until " + DateTime.Now.AddDays(30).ToShortDateString(), "Online knowledge base" },
                OnUi(form, () => new[] { "copyrightLabel", "websiteLinkLabel", "versionLabel", "licenseLabel", "onlineKBLinkLabel" }.Select(n => Label(form, n)).ToArray()));
            Assert.NotNull(OnUi(form, () => ((PictureBox)form.Controls.Find("logoPictureBox", true).Single()).Image));

            Assert.False(OnUi(form, () => { form.Close(); return form.Visible; }));
            Assert.True(OnUi(form, () => ShowFirstInstance(form)));

            OnUi(form, () => { TrayItems(form).Single(i => i.Text == MainForm.ExitText).PerformClick(); return true; });
            Assert.True(program.Join(30000));

            // The first run's destination is in the user's documents folder, which Mono keeps from its start.
            var config = (TalraRexConfigProps)ConfigCreator.CreateConfigProps(typeof(TalraRexConfigProps));
            string backupFolder = ((LocalBackupDestination)config.BackupDestinations.First()).FullPath;
            Assert.Single(Directory.GetFiles(backupFolder, "Acme_*.zip"));
            Directory.Delete(backupFolder, true);

            string log = string.Concat(Directory.GetFiles(Path.Combine(this.home, ".local", "share"), "*.log", SearchOption.AllDirectories).Select(File.ReadAllText));
            Assert.Contains("ProgramRunner.Run begin", log);
            Assert.Contains("BackupController.MakeBackupAsync: begin", log);
            Assert.Contains("LC.CheckLicense end", log);
        }

        [Fact]
        public void ExpiredLicenceStopsBackupsWithTheProductsMessage()
        {
            // The trial is put 31 days back through the controller's own store; no key is used.
            IConfigProps config = ConfigCreator.CreateConfigProps(typeof(TalraRexConfigProps));
            typeof(LicenseController).GetMethod("SetLicenseInfo", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(
                new LicenseController(new SystemInfo { Config = config }),
                new object[] { new LicenseInfo(LicenseController.LicenseType.Trial, DateTime.Now.AddDays(-31)) });

            Thread program = StartProgram();
            MainForm form = WaitFor(() => Application.OpenForms.OfType<MainForm>().FirstOrDefault(), f => f != null);

            string state = WaitFor(() => OnUi(form, () => Label(form, "stateValueLabel")), t => t.Contains("Backup is not performed"));
            Assert.Equal("Stopped: Backup is not performed", state);
            Thread.Sleep(2000);
            Assert.Equal("Never", OnUi(form, () => Label(form, "lastBackupValueLabel")));

            OnUi(form, () => { TrayItems(form).Single(i => i.Text == MainForm.ExitText).PerformClick(); return true; });
            Assert.True(program.Join(30000));
        }

        private static Thread StartProgram()
        {
            MethodInfo main = typeof(CustomBackupExceptionDetector).Assembly.GetType("TalraRex.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            var program = new Thread(() => main.Invoke(null, new object[] { new string[0] }));
            program.SetApartmentState(ApartmentState.STA);
            program.Start();
            return program;
        }

        private static ToolStripItem[] TrayItems(MainForm form)
        {
            return form.notifyIcon.ContextMenuStrip.Items.Cast<ToolStripItem>().ToArray();
        }

        private static string Label(Control form, string name)
        {
            return form.Controls.Find(name, true).Single().Text;
        }

        /// <summary>
        /// What a second start asks of the first one: the message MainForm.WndProc answers.
        /// </summary>
        private static bool ShowFirstInstance(MainForm form)
        {
            object[] message = { Message.Create(form.Handle, ProgramRunner.WM_SHOWFIRSTINSTANCE, IntPtr.Zero, IntPtr.Zero) };
            typeof(MainForm).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, message);
            return form.Visible;
        }

        private static T OnUi<T>(Control control, Func<T> read)
        {
            return (T)control.Invoke(read);
        }

        private static T WaitFor<T>(Func<T> probe, Func<T, bool> done)
        {
            T value = probe();
            for (DateTime end = DateTime.Now.AddSeconds(90); !done(value) && DateTime.Now < end; value = probe())
            {
                Thread.Sleep(200);
            }

            return value;
        }
    }
}
