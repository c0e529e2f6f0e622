namespace Container
{
	partial class MainForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.TabPage statusTab;
		private System.Windows.Forms.TabPage settingsTab;
		private System.Windows.Forms.TabPage cloudBackupTab;
		public System.Windows.Forms.TabControl mainTabControl;
		public System.Windows.Forms.TabPage aboutTab;
		public System.Windows.Forms.NotifyIcon notifyIcon;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			this.notifyIcon = new System.Windows.Forms.NotifyIcon();
			this.mainTabControl = new System.Windows.Forms.TabControl();
			this.statusTab = new System.Windows.Forms.TabPage();
			this.settingsTab = new System.Windows.Forms.TabPage();
			this.cloudBackupTab = new System.Windows.Forms.TabPage();
			this.aboutTab = new System.Windows.Forms.TabPage();
			this.mainTabControl.SuspendLayout();
			this.SuspendLayout();
			// 
			// notifyIcon
			// 
			this.notifyIcon.Visible = true;
			this.notifyIcon.DoubleClick += new System.EventHandler(this.notifyIcon_DoubleClick);
			// 
			// mainTabControl
			// 
			this.mainTabControl.Controls.Add(this.statusTab);
			this.mainTabControl.Controls.Add(this.settingsTab);
			this.mainTabControl.Controls.Add(this.aboutTab);
			this.mainTabControl.Location = new System.Drawing.Point(3, 3);
			this.mainTabControl.Name = "mainTabControl";
			this.mainTabControl.SelectedIndex = 0;
			this.mainTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainTabControl.TabIndex = 0;
			// 
			// statusTab
			// 
			this.statusTab.BackColor = System.Drawing.SystemColors.Control;
			this.statusTab.Location = new System.Drawing.Point(4, 22);
			this.statusTab.Name = "statusTab";
			this.statusTab.Padding = new System.Windows.Forms.Padding(3);
			this.statusTab.Size = new System.Drawing.Size(456, 215);
			this.statusTab.TabIndex = 0;
			this.statusTab.Text = "Status";
			// 
			// settingsTab
			// 
			this.settingsTab.BackColor = System.Drawing.SystemColors.Control;
			this.settingsTab.Location = new System.Drawing.Point(4, 22);
			this.settingsTab.Name = "settingsTab";
			this.settingsTab.Padding = new System.Windows.Forms.Padding(3);
			this.settingsTab.Size = new System.Drawing.Size(456, 226);
			this.settingsTab.TabIndex = 1;
			this.settingsTab.Text = "Settings";
			// 
			// cloudBackupTab
			// 
			this.cloudBackupTab.BackColor = System.Drawing.SystemColors.Control;
			this.cloudBackupTab.Location = new System.Drawing.Point(4, 22);
			this.cloudBackupTab.Name = "cloudBackupTab";
			this.cloudBackupTab.Padding = new System.Windows.Forms.Padding(3);
			this.cloudBackupTab.Size = new System.Drawing.Size(456, 226);
			this.cloudBackupTab.TabIndex = 2;
			this.cloudBackupTab.Text = "Cloud Backup";
			// 
			// aboutTab
			// 
			this.aboutTab.BackColor = System.Drawing.SystemColors.Control;
			this.aboutTab.Location = new System.Drawing.Point(4, 22);
			this.aboutTab.Name = "aboutTab";
			this.aboutTab.Size = new System.Drawing.Size(456, 226);
			this.aboutTab.TabIndex = 3;
			this.aboutTab.Text = "Help";
			// 
			// MainForm
			// 
			this.ClientSize = new System.Drawing.Size(468, 245);
			this.Controls.Add(this.mainTabControl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
			this.Resize += new System.EventHandler(this.Form1_Resize);
			this.mainTabControl.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
