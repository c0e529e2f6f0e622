using System.Collections.Generic;
using System.Diagnostics;
using Utils.Updater;

namespace Container
{
	using System;
	using System.Windows.Forms;
	using Utils;

	/// <summary>
	/// Main application form.
	/// </summary>
	public partial class MainForm : Views.CommonView
	{
		/// <summary>
		/// The show application text.
		/// </summary>
		public static string ShowApplicationText = "Show Application...";
		/// <summary>
		/// The exit item text.
		/// </summary>
		public static string ExitText = "Exit";

		/// <summary>
		/// Minimized key. It is used when automatic run during the user login.
		/// </summary>
		private const string MinimizedKey = "-minimized";
		/// <summary>
		/// Load the form into taskbar
		/// </summary>
		private bool loadMinimized = false;
		/// <summary>
		/// Allow close the app
		/// </summary>
		private bool allowClose = false;
		/// <summary>
		/// System tray item 'Show applcation'.
		/// </summary>
		private ToolStripItem showToolStripItem = null;
		/// <summary>
		/// System tray item 'Exit'.
		/// </summary>
		private ToolStripItem exitToolStripItem = null;
		/// <summary>
		/// Checker of an application update.
		/// </summary>
		private NewVersionChecker versionChecker = null;
		/// <summary>
		/// The system information.
		/// </summary>
		private SystemInfo sysInfo = null;

		/// <summary>
		/// Initializes a new instance of the MainForm class.
		/// </summary>
		/// <param name="sysInfo">The system information.</param>
		/// <param name="backupController">Backup controller.</param>
		/// <param name="licenseController">License controller..</param>
		/// <param name="versionChecker">Version information checker.</param>
		public MainForm(
			SystemInfo sysInfo,
			Services.BackupEngine.BackupEngine backupController,
			LicenseController licenseController,
			NewVersionChecker versionChecker)
		{
			this.InitializeComponent();

			// Create and initialize the contex menu for the tray icon.
			ContextMenuStrip menu = new ContextMenuStrip();

			this.showToolStripItem = menu.Items.Add(ShowApplicationText);
			this.exitToolStripItem = menu.Items.Add(ExitText);

			this.showToolStripItem.Click += this.showToolStripItem_Click;
			this.exitToolStripItem.Click += this.exitToolStripItem_Click;

			this.notifyIcon.ContextMenuStrip = menu;

			// Check the startup parameters
			if (sysInfo.Args != null && sysInfo.Args.Length > 0)
			{
				// Only the first argument is examined. Any argument that contains the minimized
				// key matches, not just an exact match.
				if (sysInfo.Args[0].Contains(MinimizedKey))
				{
					this.loadMinimized = true;
				}
			}

			this.versionChecker = versionChecker;
			// The checker's thread was started in its constructor but waits 60 seconds before its
			// first check. That lets this subscription take effect before the event is first
			// raised.
			this.versionChecker.VersionChecked += this.newVersionChecker_VersionChecked;

			// Set appearance. (Image, titles etc).
			this.notifyIcon.Icon = global::Container.Properties.Resources.ObladexForEvernote;
			this.notifyIcon.Text = sysInfo.BalloonTitle;
			this.Icon = global::Container.Properties.Resources.ObladexForEvernote;

			this.Text = sysInfo.MainFormText;

			// CreateStatusView and CreateSettingsView read this.sysInfo, so this field must be
			// assigned before they are called.
			this.sysInfo = sysInfo;

			this.Size = sysInfo.SizeProperties.MainFormSize;

			// Create a status view.
			var statusView = this.CreateStatusView(backupController);
			this.statusTab.Controls.Add(statusView);

			// Create a settings view.
			var settingsView = this.CreateSettingsView(backupController);
			// After the view is added, the splitter is placed so that the top and bottom parts are
			// in the ratio SettingsRatio:1. For example, a height of 300 and a ratio of 2 gives
			// 300*2/3 = 200.
			this.settingsTab.Controls.Add(settingsView);

			// plave the middle of the settings panel
			settingsView.splitContainer1.SplitterDistance = (int)((double)settingsView.splitContainer1.Height*sysInfo.SizeProperties.SettingsRatio/(1+ sysInfo.SizeProperties.SettingsRatio));

			// Create a cloud backup view.
			var cloudBackupView = new CloudBackupControl.CloudBackupControl();
			cloudBackupView.Dock = DockStyle.Fill;
			this.cloudBackupTab.Controls.Add(cloudBackupView);

			// Create a help view.
			var helpView = new HelpControl.HelpView();
			var helpModel = new HelpControl.HelpModel(sysInfo, Properties.Resources.AboutPageIcon3, this.versionChecker);
			var helpPresenter = new HelpControl.HelpPresenter(helpModel, helpView, this, this.notifyIcon, licenseController, sysInfo);

			helpView.Dock = DockStyle.Fill;
			aboutTab.Controls.Add(helpView);

			// These handlers are attached before StartChecking so the first licence result reaches
			// the help model.
			licenseController.ProcessingAllowed += helpModel.licenseController_ProcessingAllowed;
			licenseController.ProcessingDisallowed += helpModel.licenseController_ProcessingDisallowed;

			licenseController.StartChecking();
		}

		/// <summary>
		/// Builds the status MVP. SetStatusModel connects the backup engine to the model so engine
		/// status reaches the view.
		/// </summary>
		private Container.StatusControl.StatusView CreateStatusView(Services.BackupEngine.BackupEngine backupController)
		{
			// Create application status view
			Container.StatusControl.StatusView statusView = new Container.StatusControl.StatusView();
			// Create status view infrastructure
			statusView.CreateControl();

			// Create status model
			var statusModel = new StatusControl.StatusModel(backupController, sysInfo.Config);
			// Create status mvp
			var statusPresenter = new StatusControl.StatusPresenter(statusModel, statusView);

			// Add settings view to settings tab
			statusView.Dock = DockStyle.Fill;
			this.statusTab.Controls.Add(statusView);

			// Subscribe View from Model's notifications
			backupController.SetStatusModel(statusModel);

			return statusView;
		}

		/// <summary>
		/// Builds the settings MVP. The models never change the destination list themselves:
		/// additions, removals and the backup period are written to sysInfo.Config, and a config
		/// change sends a fresh read-only copy of the list back to the model.
		/// </summary>
		private Container.Views.SettingsView CreateSettingsView(Services.BackupEngine.BackupEngine backupController)
		{
			var settingsView = new Views.SettingsView();

			// Create settings view infrastructure
			settingsView.CreateControl();

			 // Create common model
			Models.Interfaces.ISettingsModel settingsModel = new Container.Models.SettingsModel(this.sysInfo);

			// Subscribe config on notifications from Model
			settingsModel.BackupPeriodChanged += ts => this.sysInfo.Config.BackupPeriod = ts;

			// Create backup destination model and separately - "in" and "out" aspects for out-of-model intercation
			Models.Interfaces.IBackupDestinationsModel backupDestinationsModel = new Models.BackupDestinationsModel(new System.Collections.ObjectModel.ReadOnlyCollection<Services.BackupEngine.BackupDestinations.IBackupDestination>(this.sysInfo.Config.BackupDestinations));
			// The In and Out variables are the same model object, viewed through narrower
			// interfaces.
			Models.Interfaces.IBackupDestinationsModelIn backupDestinationsModelIn = backupDestinationsModel;
			backupDestinationsModel.BackupDestinationRemovalRequired += backupDestinationToRemove => this.sysInfo.Config.BackupDestinations.Remove(backupDestinationToRemove);
			this.sysInfo.Config.BackupDestinationsChanged += () => backupDestinationsModelIn.BackupDestinationsChanged(new System.Collections.ObjectModel.ReadOnlyCollection<Services.BackupEngine.BackupDestinations.IBackupDestination>(this.sysInfo.Config.BackupDestinations));

			// Create local backup destination model and separately - "in" aspect for out-of-model interaction
			Models.Interfaces.IAddLocalBackupDestinationModel addLocalModel = new Container.Models.AddLocalBackupDestinationModel(this.sysInfo.StaticData.Texts.DefaultLocalBackupName, this.sysInfo.Config.BackupDestinations);
			Models.Interfaces.IAddLocalBackupDestinationModelIn addLocalInModel = addLocalModel;
			// This is an async handler, so raising the event returns at the first await, and
			// args.Result is set only when the test finishes. Each test prepares its own temporary
			// directory.
			addLocalInModel.TestAccessibilityRequired += async (args) => args.Result = await new Container.Services.BackupEngine.AccessibilityTester(this.sysInfo.StaticData.PrepareTemporaryDirectory()).IsDestinationAccessible(args.BackupDestination);
			addLocalInModel.AddLocalBackupDestination += (localBackupDestination) => this.sysInfo.Config.BackupDestinations.Add(localBackupDestination);

			// Create views
			Views.Interfaces.IAddLocalBackupDestinationView addLocalView = new Container.Views.AddLocalBackupDestinationView();
			Models.Interfaces.IBackupDestinationsModelOut backupDestinationsModelOut = backupDestinationsModel;
			Views.Interfaces.IBackupDestinationsView backupDestinationsView = new Container.Views.BackupDestinationsView(this.sysInfo.StaticData.Texts.RemoveBackupDestinationConfirmationF, this.sysInfo.StaticData.Texts.RemoveBackupDestinationConfirmationCaption);

			Views.Interfaces.IAddBackupDestinationView addBackupDest = new Container.Views.AddBackupDestinationView();
			Views.Interfaces.IAddDropboxBackupDestinationView addDropboxView = new Container.Views.AddDropboxBackupDestinationView();


			// Create MVP
			var addBackupDestinationPresenter = new Container.Presenters.AddBackupDestinationPresenter(
				new Models.AddBackupDestinationModel(this.sysInfo.StaticData),
				addBackupDest,
				backupDestinationsView,
				new Presenters.AddLocalBackupDestinationPresenter(
					addLocalModel,
					addLocalView,
					new Presenters.AccessibilityTesterPresenter(
						this.sysInfo.StaticData.PrepareTemporaryDirectory(),
						new Views.AccessibilityTesterView(),
						addLocalView,
						this.sysInfo.StaticData.Texts)),
				new Container.Presenters.AddDropboxBackupDestinationPresenter(
					new Models.AddDropboxBackupDestinationModel(this.sysInfo.Config, this.sysInfo.StaticData.Texts),
					addDropboxView,
					addBackupDest,
					new Presenters.DropboxAuthPresenter(
						new Views.DropboxAuthView(),
						addDropboxView,
						this.sysInfo.StaticData),
					new Container.Presenters.AccessibilityTesterPresenter(
						this.sysInfo.StaticData.PrepareTemporaryDirectory(),
						new Views.AccessibilityTesterView(),
						addDropboxView,
						this.sysInfo.StaticData.Texts)));
			var backupDestinationsPresenter = new Presenters.BackupDestinationsPresenter(
				backupDestinationsModelOut,
				backupDestinationsView,
				addBackupDestinationPresenter);
			var settingsPresenter = new Presenters.SettingsPresenter(
				settingsModel,
				settingsView,
				backupDestinationsPresenter,
				this.sysInfo.CustomSettingsPresenter as Presenters.Interfaces.ICustomSettingsPresenter);

			// Add settings view to settings tab
			settingsView.Dock = DockStyle.Fill;
			this.settingsTab.Controls.Add(settingsView);

			// Subscribe config on Notifications from Model
			backupController.SetSettingsModel(settingsModel);

			return settingsView;
		}

		/// <summary>
		/// Routine to handle system messages.
		/// </summary>
		/// <param name="message">System message.</param>
		protected override void WndProc(ref Message message)
		{
			// The message is handled here, and base.WndProc still runs for it and for every other
			// message.
			if (message.Msg == ProgramRunner.WM_SHOWFIRSTINSTANCE)
			{
				this.ShowWindow();
			}

			base.WndProc(ref message);
		}

		public void ShowWindow()
		{
			WinApi.ShowToFront(this.Handle);
		}

		/// <summary>
		/// Handles completion of version checking.
		/// </summary>
		/// <param name="sender">Object, which raised an event.</param>
		/// <param name="e">Version check results</param>
		private async void newVersionChecker_VersionChecked(object sender, VersionCheckedEventArgs e)
		{
			// This handler runs on the checker's background thread, because the event is raised
			// there. The check time is stored even when no update is found. Update failures are
			// only logged, because an exception escaping an async void method would not reach any
			// caller.
			this.sysInfo.Config.LastVersionCheckTime = DateTime.Now;

			if (e.VersionCheckInfo.NewVersionAvailable)
			{
				try
				{
					await Updater.Instance.Update(this.sysInfo.AppId, sysInfo.DeployUrl, e.VersionCheckInfo.NewVersionName);
				}
				catch (Exception ex)
				{
					Logger.Error("newVersionChecker_VersionChecked: update failed: {0}", ex.Message);
					Logger.Error("newVersionChecker_VersionChecked: update failed: {0}", ex.StackTrace);
					Logger.Error("newVersionChecker_VersionChecked: update failed: {0}", ex.ToString());
				}
			}
		}

		/// <summary>
		/// Handles form resizing.
		/// </summary>
		/// <param name="sender">Object, which raised an event.</param>
		/// <param name="e">Event arguments.</param>
		private void Form1_Resize(object sender, EventArgs e)
		{
			if (this.WindowState == FormWindowState.Minimized)
			{
				this.Hide();

				// Minimizing hides the form from the taskbar. The first time, a balloon says the
				// app is still running; after that only the config flag changes.
				if (this.sysInfo.Config.MinimizeNotificationShown == null)
				{
					this.sysInfo.Config.MinimizeNotificationShown = false;
				}

				if (this.sysInfo.Config.MinimizeNotificationShown != true)
				{
					this.notifyIcon.ShowBalloonTip(10000, this.sysInfo.BalloonTitle, this.sysInfo.BalloonStillRunningText, ToolTipIcon.Info);

					this.sysInfo.Config.MinimizeNotificationShown = true;
				}
			}
		}

		/// <summary>
		/// Handles form closing.
		/// </summary>
		/// <param name="sender">Object, which raised an event.</param>
		/// <param name="e">Event arguments.</param>
		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Unless Exit in the tray set allowClose, closing only hides the form and the app
			// keeps running in the tray. The balloon is shown once, and the flag in the config
			// records that.
			if (!this.allowClose)
			{
				e.Cancel = true;
				this.Hide();

				// Null means nothing has been recorded yet. It is set to false so the config holds
				// an explicit value; the check below treats null and false alike.
				if (this.sysInfo.Config.CloseNotificationShown == null)
				{
					this.sysInfo.Config.CloseNotificationShown = false;
				}

				if (this.sysInfo.Config.CloseNotificationShown != true)
				{
					this.notifyIcon.ShowBalloonTip(10000, this.sysInfo.BalloonTitle, this.sysInfo.BalloonStillRunningText, ToolTipIcon.Info);

					this.sysInfo.Config.CloseNotificationShown = true;
				}
			}
		}

		/// <summary>
		/// Checks form display options.
		/// </summary>
		/// <param name="value">True to display real form without any postponing.</param>
		protected override void SetVisibleCore(bool value)
		{
			// Start-up with the minimized flag hides only the first Show, because the flag is
			// cleared here and later calls pass through. The handle is still created so that
			// WndProc can receive the show message and ShowWindow has a handle while the form has
			// never been shown.
			if (this.loadMinimized)
			{
				this.loadMinimized = false;
				value = false;
				if (!this.IsHandleCreated)
				{
					this.CreateHandle();
				}
			}
			base.SetVisibleCore(value);
		}

		/// <summary>
		/// Handles clicking of the 'Exit' item in the tray menu.
		/// </summary>
		/// <param name="sender">Object, which raised an event.</param>
		/// <param name="e">Event arguments.</param>
		private void exitToolStripItem_Click(object sender, EventArgs e)
		{
			// allowClose must be set before Close, or MainForm_FormClosing cancels the close and
			// only hides the form.
			this.allowClose = true;
            this.ForceClose = true;
            this.Close();
            this.notifyIcon.Dispose();
		}

		/// <summary>
		/// Handles clicking of the 'Show applcation' item in the tray menu.
		/// </summary>
		/// <param name="sender">Object, which raised an event.</param>
		/// <param name="e">Event arguments.</param>
		private void showToolStripItem_Click(object sender, EventArgs e)
		{
			this.ShowRoutine();			
		}

		/// <summary>
		/// Handles double-clicking of the tray icon.
		/// </summary>
		/// <param name="sender">Object, which raised an event.</param>
		/// <param name="e">Event arguments.</param>
		private void notifyIcon_DoubleClick(object sender, EventArgs e)
		{
			this.ShowRoutine();
		}

		/// <summary>
		/// Shows the application form.
		/// </summary>
		private void ShowRoutine()
		{
			// A hidden, minimized form needs both Show and a Normal window state to appear again.
			this.Show();
			this.WindowState = FormWindowState.Normal;
			this.BringToFront();
		}
	}
}
