using System;
using System.Windows.Forms;
using Container.Services.BackupEngine.BackupDestinations;
using Container.StaticData;

namespace Container.Views
{
    public class AddBackupDestinationView : CommonView, Interfaces.IAddBackupDestinationView
    {
        private Button dropboxButton;
        private Button cancelButton;
        private LinkLabel cantFindFavouriteCloudProviderLinkLabel;
        private IStaticData staticData = null;
        private Button localButton;

        public event Action<BackupDestinationType> BackupDestinationTypeSelected;

        protected override bool Initialized { get; set; }

        public void Initialize(IStaticData staticData, object parentView)
        {
            this.staticData = staticData;
            base.Initialize(staticData.Texts.AddBackupDestinationHeaderText, parentView);
            InitializeComponent();
            this.localButton.Text = staticData.Texts.LocalBackupDestinationButton;
            this.dropboxButton.Text = staticData.Texts.DropboxBackupDestinationButton;
            this.cancelButton.Text = staticData.Texts.CancelButton;
            this.cantFindFavouriteCloudProviderLinkLabel.Text = staticData.Texts.CantFindFavouriteCloudProviderLabel;
            Initialized = true;
        }

        private void InitializeComponent()
        {
            localButton = new System.Windows.Forms.Button();
            dropboxButton = new System.Windows.Forms.Button();
            cancelButton = new System.Windows.Forms.Button();
            cantFindFavouriteCloudProviderLinkLabel = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // localButton
            // 
            localButton.Location = new System.Drawing.Point(12, 12);
            localButton.Name = "localButton";
            localButton.Size = new System.Drawing.Size(305, 23);
            localButton.TabIndex = 0;
            localButton.Text = "button1";
            localButton.UseVisualStyleBackColor = true;
            localButton.Click += new System.EventHandler(this.localButton_Click);
            // 
            // dropboxButton
            // 
            dropboxButton.Location = new System.Drawing.Point(12, 41);
            dropboxButton.Name = "dropboxButton";
            dropboxButton.Size = new System.Drawing.Size(305, 23);
            dropboxButton.TabIndex = 1;
            dropboxButton.Text = "button1";
            dropboxButton.UseVisualStyleBackColor = true;
            dropboxButton.Click += new System.EventHandler(this.dropboxButton_Click);
            // 
            // cancelButton
            // 
            cancelButton.Location = new System.Drawing.Point(242, 109);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new System.Drawing.Size(75, 23);
            cancelButton.TabIndex = 2;
            cancelButton.Text = "button1";
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // cantFindFavouriteCloudProviderLinkLabel
            // 
            cantFindFavouriteCloudProviderLinkLabel.Location = new System.Drawing.Point(49, 73);
            cantFindFavouriteCloudProviderLinkLabel.Name = "linkLabel1";
            cantFindFavouriteCloudProviderLinkLabel.Size = new System.Drawing.Size(269, 15);
            cantFindFavouriteCloudProviderLinkLabel.TabIndex = 3;
            cantFindFavouriteCloudProviderLinkLabel.TabStop = true;
            cantFindFavouriteCloudProviderLinkLabel.Text = "linkLabel1";
            cantFindFavouriteCloudProviderLinkLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            cantFindFavouriteCloudProviderLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // AddBackupDestinationView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(329, 143);
            this.Controls.Add(this.cantFindFavouriteCloudProviderLinkLabel);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.dropboxButton);
            this.Controls.Add(this.localButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "AddBackupDestinationView";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void localButton_Click(object sender, EventArgs e)
        {
            BackupDestinationTypeSelected?.Invoke(BackupDestinationType.Local);
            this.Close();
        }

        private void dropboxButton_Click(object sender, EventArgs e)
        {
            BackupDestinationTypeSelected?.Invoke(BackupDestinationType.Dropbox);
            this.Close();
        }

        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Utils.WebLinksOpener.OpenLink(this.staticData.EnableCloudBackupLink);
        }
    }
}
