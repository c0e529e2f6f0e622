using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Utils;

namespace Container.HelpControl
{
    /// <summary>
    /// Help tab: logo, copyright, website, version, licence state, knowledge base link and the
    /// buttons for support ticket, feedback, licence key and version check.
    /// </summary>
    public class HelpView : UserControl, IHelpView
    {
        private PictureBox logoPictureBox;
        private Label copyrightLabel;
        private LinkLabel websiteLinkLabel;
        private Label versionLabel;
        private Label licenseLabel;
        private LinkLabel onlineKBLinkLabel;
        private Button checkVersionButton;
        private Button inputLicenseButton;
        private Button provideFeedbackButton;
        private Button createSupportTicketButton;

        public event Action CreateSupportTicket;
        public event Action ProvideFeedback;
        public event Action InputLicense;
        public event Func<Task> CheckVersion;
        public event Action OpenOnlineKB;
        public event Action OpenWebsiteLink;

        public HelpView()
        {
            this.InitializeComponent();
            // The licence thread reports before the tab is first shown; with the handle made now,
            // InvokeRequired and BeginInvoke refer to this (UI) thread from the start.
            this.CreateHandle();
        }

        private void InitializeComponent()
        {
            this.logoPictureBox = new System.Windows.Forms.PictureBox();
            this.copyrightLabel = new System.Windows.Forms.Label();
            this.websiteLinkLabel = new System.Windows.Forms.LinkLabel();
            this.versionLabel = new System.Windows.Forms.Label();
            this.licenseLabel = new System.Windows.Forms.Label();
            this.onlineKBLinkLabel = new System.Windows.Forms.LinkLabel();
            this.checkVersionButton = new System.Windows.Forms.Button();
            this.inputLicenseButton = new System.Windows.Forms.Button();
            this.provideFeedbackButton = new System.Windows.Forms.Button();
            this.createSupportTicketButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // logoPictureBox
            // 
            this.logoPictureBox.Location = new System.Drawing.Point(8, 8);
            this.logoPictureBox.Name = "logoPictureBox";
            this.logoPictureBox.Size = new System.Drawing.Size(48, 48);
            this.logoPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.logoPictureBox.TabIndex = 0;
            this.logoPictureBox.TabStop = false;
            // 
            // copyrightLabel
            // 
            this.copyrightLabel.AutoSize = true;
            this.copyrightLabel.Location = new System.Drawing.Point(64, 8);
            this.copyrightLabel.Name = "copyrightLabel";
            this.copyrightLabel.Size = new System.Drawing.Size(35, 13);
            this.copyrightLabel.TabIndex = 1;
            this.copyrightLabel.Text = "label1";
            // 
            // websiteLinkLabel
            // 
            this.websiteLinkLabel.AutoSize = true;
            this.websiteLinkLabel.Location = new System.Drawing.Point(64, 28);
            this.websiteLinkLabel.Name = "websiteLinkLabel";
            this.websiteLinkLabel.Size = new System.Drawing.Size(55, 13);
            this.websiteLinkLabel.TabIndex = 2;
            this.websiteLinkLabel.TabStop = true;
            this.websiteLinkLabel.Text = "linkLabel1";
            this.websiteLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.websiteLinkLabel_LinkClicked);
            // 
            // versionLabel
            // 
            this.versionLabel.AutoSize = true;
            this.versionLabel.Location = new System.Drawing.Point(64, 48);
            this.versionLabel.Name = "versionLabel";
            this.versionLabel.Size = new System.Drawing.Size(35, 13);
            this.versionLabel.TabIndex = 3;
            this.versionLabel.Text = "label2";
            // 
            // licenseLabel
            // 
            this.licenseLabel.AutoSize = true;
            this.licenseLabel.Location = new System.Drawing.Point(64, 68);
            this.licenseLabel.Name = "licenseLabel";
            this.licenseLabel.Size = new System.Drawing.Size(35, 13);
            this.licenseLabel.TabIndex = 4;
            this.licenseLabel.Text = "label3";
            // 
            // onlineKBLinkLabel
            // 
            this.onlineKBLinkLabel.AutoSize = true;
            this.onlineKBLinkLabel.Location = new System.Drawing.Point(64, 88);
            this.onlineKBLinkLabel.Name = "onlineKBLinkLabel";
            this.onlineKBLinkLabel.Size = new System.Drawing.Size(55, 13);
            this.onlineKBLinkLabel.TabIndex = 5;
            this.onlineKBLinkLabel.TabStop = true;
            this.onlineKBLinkLabel.Text = "linkLabel2";
            this.onlineKBLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.onlineKBLinkLabel_LinkClicked);
            // 
            // checkVersionButton
            // 
            this.checkVersionButton.Location = new System.Drawing.Point(64, 116);
            this.checkVersionButton.Name = "checkVersionButton";
            this.checkVersionButton.Size = new System.Drawing.Size(140, 23);
            this.checkVersionButton.TabIndex = 6;
            this.checkVersionButton.Text = "Check for new version";
            this.checkVersionButton.UseVisualStyleBackColor = true;
            this.checkVersionButton.Click += new System.EventHandler(this.checkVersionButton_Click);
            // 
            // inputLicenseButton
            // 
            this.inputLicenseButton.Location = new System.Drawing.Point(210, 116);
            this.inputLicenseButton.Name = "inputLicenseButton";
            this.inputLicenseButton.Size = new System.Drawing.Size(140, 23);
            this.inputLicenseButton.TabIndex = 7;
            this.inputLicenseButton.Text = "button2";
            this.inputLicenseButton.UseVisualStyleBackColor = true;
            this.inputLicenseButton.Click += new System.EventHandler(this.inputLicenseButton_Click);
            // 
            // provideFeedbackButton
            // 
            this.provideFeedbackButton.Location = new System.Drawing.Point(64, 145);
            this.provideFeedbackButton.Name = "provideFeedbackButton";
            this.provideFeedbackButton.Size = new System.Drawing.Size(140, 23);
            this.provideFeedbackButton.TabIndex = 8;
            this.provideFeedbackButton.Text = "Send feedback...";
            this.provideFeedbackButton.UseVisualStyleBackColor = true;
            this.provideFeedbackButton.Click += new System.EventHandler(this.provideFeedbackButton_Click);
            // 
            // createSupportTicketButton
            // 
            this.createSupportTicketButton.Location = new System.Drawing.Point(210, 145);
            this.createSupportTicketButton.Name = "createSupportTicketButton";
            this.createSupportTicketButton.Size = new System.Drawing.Size(140, 23);
            this.createSupportTicketButton.TabIndex = 9;
            this.createSupportTicketButton.Text = "Create support ticket...";
            this.createSupportTicketButton.UseVisualStyleBackColor = true;
            this.createSupportTicketButton.Click += new System.EventHandler(this.createSupportTicketButton_Click);
            // 
            // HelpView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.createSupportTicketButton);
            this.Controls.Add(this.provideFeedbackButton);
            this.Controls.Add(this.inputLicenseButton);
            this.Controls.Add(this.checkVersionButton);
            this.Controls.Add(this.onlineKBLinkLabel);
            this.Controls.Add(this.licenseLabel);
            this.Controls.Add(this.versionLabel);
            this.Controls.Add(this.websiteLinkLabel);
            this.Controls.Add(this.copyrightLabel);
            this.Controls.Add(this.logoPictureBox);
            this.Name = "HelpView";
            this.Size = new System.Drawing.Size(416, 180);
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public void SetCopyrightText(string appName)
        {
            this.copyrightLabel.Text = appName;
        }

        public void SetWebsiteLink(string text)
        {
            this.websiteLinkLabel.Text = text;
        }

        public void SetVersionText(string text)
        {
            this.versionLabel.Text = text;
        }

        /// <summary>
        /// Called from the licence thread as well; runs on the UI thread.
        /// </summary>
        public void SetLicenseText(string text)
        {
            this.RunOnUiThread(() => this.licenseLabel.Text = text);
        }

        public void SetOnlineKBText(string text)
        {
            this.onlineKBLinkLabel.Text = text;
        }

        /// <summary>
        /// Called from the licence thread as well; an invalid licence is shown in red.
        /// </summary>
        public void SetLicenseValidity(bool isValid)
        {
            // ControlText rather than a fixed black, so the valid colour follows the system
            // colours.
            this.RunOnUiThread(() => this.licenseLabel.ForeColor = isValid ? SystemColors.ControlText : Color.Red);
        }

        public void SetLogo(Bitmap bitmap)
        {
            this.logoPictureBox.Image = bitmap;
        }

        public void SetInputLicenseKeyButtonText(string text)
        {
            this.inputLicenseButton.Text = text;
        }

        /// <summary>
        /// The button stays disabled until the awaited check, and the window it opens, are done.
        /// </summary>
        private async void checkVersionButton_Click(object sender, EventArgs e)
        {
            // Disabled first, so a second click cannot start a second check while one is awaited.
            this.checkVersionButton.Enabled = false;
            try
            {
                // Needs a subscriber; the presenter adds one at construction.
                await this.CheckVersion();
            }
            finally
            {
                // The finally block re-enables the button even when the check throws.
                this.checkVersionButton.Enabled = true;
            }
        }

        private void inputLicenseButton_Click(object sender, EventArgs e)
        {
            // With no subscriber a click does nothing.
            this.InputLicense?.Invoke();
        }

        private void provideFeedbackButton_Click(object sender, EventArgs e)
        {
            this.ProvideFeedback?.Invoke();
        }

        private void createSupportTicketButton_Click(object sender, EventArgs e)
        {
            this.CreateSupportTicket?.Invoke();
        }

        private void websiteLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.OpenWebsiteLink?.Invoke();
        }

        private void onlineKBLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.OpenOnlineKB?.Invoke();
        }
    }
}
