/*
 * Dialog for adding a Dropbox backup destination. Initialize builds the controls, sets their
 * texts, places the editable path box right after the fixed path label and wires the buttons to
 * the view's events. Test Now and OK raise TestAccessibility with the path. With verification
 * checked, OK waits on the args' Result before it raises BackupDestinationConfigured with the name
 * and path and closes. ShowView resets the connect button and the name before each show.
 */
using System;
using System.Windows.Forms;
using Container.StaticData;
using Utils;
using Container.Views.Interfaces;

namespace Container.Views
{
    public class AddDropboxBackupDestinationView : CommonView, IAddDropboxBackupDestinationView
    {
        private System.Windows.Forms.Label backupDestinationNameLabel;
        private WaterMarkTextBox backupDestinationNameTextBox;
        private Label dropboxPathLabel;
        private TextBox dropboxChangeablePathTextBox;
        private Label dropboxFixedPathLabel;
        private Button connectToDropboxButton;
        private Button testNowButton;
        private Button okButton;
        private Button cancelButton;
        private CheckBox verifyAccessCheckBox;
        private ITexts texts = null;

        public event Action<DropboxBackupDestinationParams> BackupDestinationConfigured;
        public event Action ConnectToDropbox;
        public event Action<AccessibilityTestArgs> TestAccessibility;

        /// <summary>
        /// Set true only at the end of Initialize; a second Initialize call reaches
        /// base.Initialize, which throws once this is true.
        /// </summary>
        protected override bool Initialized { get; set; }

        /// <summary>
        /// CommonView.Initialize casts parentView to Control, so it must be a Control or null.
        /// </summary>
        public void Initialize(ITexts texts, Object parentView, String dropboxFixedPath, String defaultDropboxChangeablePath)
        {
            InitializeComponent();
            this.texts = texts;
            base.Initialize(texts.AddDropboxBackupDestinationFormHeader, parentView);

            this.backupDestinationNameLabel.Text = texts.DropboxBackupDestinationNameLabel;
            this.dropboxPathLabel.Text = texts.DropboxPathLabel;

            // The path box keeps its right edge while its left edge moves to the label's right:
            // with the designer's left 64 and width 385, a label ending at 100 gives left 100 and
            // width 385 - (100 - 64) = 349, so the right edge stays at 449.
            Int32 oldWaterMarkTbWidth = this.dropboxChangeablePathTextBox.Width;
            Int32 oldWaterMarkTbLeft = this.dropboxChangeablePathTextBox.Left;
            this.dropboxFixedPathLabel.Text = dropboxFixedPath;
            this.dropboxChangeablePathTextBox.Left = this.dropboxFixedPathLabel.Right;
            this.dropboxChangeablePathTextBox.Width = oldWaterMarkTbWidth - (this.dropboxChangeablePathTextBox.Left - oldWaterMarkTbLeft);
            this.dropboxChangeablePathTextBox.Text = defaultDropboxChangeablePath;

            this.verifyAccessCheckBox.Text = texts.VerifyAccessCheckBox;
            // Runs after the check box text is set; the box is AutoSize, so its right edge follows
            // that text.
            this.testNowButton.Left = this.verifyAccessCheckBox.Right;
            this.testNowButton.Text = texts.TestNowButton;
            this.testNowButton.Click += (o, e) =>
            {
                // This click does not await Result; only the TestAccessibility handler acts on it.
                AccessibilityTestArgs args = new AccessibilityTestArgs(this.GetFullDropboxPath(), false);
                if (TestAccessibility != null) TestAccessibility(args);
            };

            this.okButton.Text = texts.AddButton;
            this.okButton.Click += async (o, e) =>
            {
                if (this.verifyAccessCheckBox.Checked)
                {
                    AccessibilityTestArgs args = new AccessibilityTestArgs(this.GetFullDropboxPath(), true);
                    if (TestAccessibility != null) TestAccessibility(args);
                    // The dialog stays open until the handler completes Result; false keeps it
                    // open so the user can change the path.
                    Boolean result = await args.Result;
                    if (result)
                    {
                        if (this.BackupDestinationConfigured != null)
                            this.BackupDestinationConfigured(new DropboxBackupDestinationParams(this.backupDestinationNameTextBox.Text, this.GetFullDropboxPath()));
                        // Closing a modal dialog keeps it, so the same instance is reused by the next ShowView.
                        base.Close();
                    }
                }
                else
                {
                    if (this.BackupDestinationConfigured != null)
                        this.BackupDestinationConfigured(new DropboxBackupDestinationParams(this.backupDestinationNameTextBox.Text, this.GetFullDropboxPath()));
                    base.Close();
                }
            };

            this.cancelButton.Text = texts.CancelButton;

            this.connectToDropboxButton.Click += (o, e) =>
            {
                if(this.ConnectToDropbox != null)
                    this.ConnectToDropbox();
            };

            this.cancelButton.Click += (o, e) =>
                {
                    // Cancel closes without raising BackupDestinationConfigured.
                    base.Close();
                };

            this.Initialized = true;
        }

        /// <summary>
        /// Only the editable part is returned; the fixed path shown in the label is not prepended.
        /// </summary>
        private String GetFullDropboxPath()
        {
            return this.dropboxChangeablePathTextBox.Text;
        }

        public void ShowView(String defaultName)
        {
            // The instance keeps its state between shows, so the connect button and name are reset
            // on every show.
            this.connectToDropboxButton.Text = this.texts.ConnectToDropboxButton;
            this.connectToDropboxButton.Enabled = true;
            this.backupDestinationNameTextBox.Text = defaultName;
            base.ShowView();
        }

        private void InitializeComponent()
        {
            this.backupDestinationNameLabel = new System.Windows.Forms.Label();
            this.backupDestinationNameTextBox = new Utils.WaterMarkTextBox();
            this.dropboxPathLabel = new System.Windows.Forms.Label();
            this.dropboxChangeablePathTextBox = new System.Windows.Forms.TextBox();
            this.dropboxFixedPathLabel = new System.Windows.Forms.Label();
            this.connectToDropboxButton = new System.Windows.Forms.Button();
            this.testNowButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.verifyAccessCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // backupDestinationNameLabel
            // 
            this.backupDestinationNameLabel.AutoSize = true;
            this.backupDestinationNameLabel.Location = new System.Drawing.Point(12, 9);
            this.backupDestinationNameLabel.Name = "backupDestinationNameLabel";
            this.backupDestinationNameLabel.Size = new System.Drawing.Size(130, 13);
            this.backupDestinationNameLabel.TabIndex = 25;
            this.backupDestinationNameLabel.Text = "Backup destination name:";
            // 
            // backupDestinationNameTextBox
            // 
            this.backupDestinationNameTextBox.Location = new System.Drawing.Point(13, 31);
            this.backupDestinationNameTextBox.Name = "backupDestinationNameTextBox";
            this.backupDestinationNameTextBox.Size = new System.Drawing.Size(554, 20);
            this.backupDestinationNameTextBox.TabIndex = 24;
            this.backupDestinationNameTextBox.WaterMarkColor = System.Drawing.Color.Gray;
            this.backupDestinationNameTextBox.WaterMarkText = "Water Mark";
            // 
            // dropboxPathLabel
            // 
            this.dropboxPathLabel.AutoSize = true;
            this.dropboxPathLabel.Location = new System.Drawing.Point(12, 65);
            this.dropboxPathLabel.Name = "dropboxPathLabel";
            this.dropboxPathLabel.Size = new System.Drawing.Size(35, 13);
            this.dropboxPathLabel.TabIndex = 26;
            this.dropboxPathLabel.Text = "label1";
            // 
            // dropboxChangeablePathTextBox
            // 
            this.dropboxChangeablePathTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dropboxChangeablePathTextBox.Location = new System.Drawing.Point(64, 86);
            this.dropboxChangeablePathTextBox.Name = "dropboxChangeablePathTextBox";
            this.dropboxChangeablePathTextBox.Size = new System.Drawing.Size(385, 20);
            this.dropboxChangeablePathTextBox.TabIndex = 27;
            // 
            // dropboxFixedPathLabel
            // 
            this.dropboxFixedPathLabel.AutoSize = true;
            this.dropboxFixedPathLabel.Location = new System.Drawing.Point(13, 89);
            this.dropboxFixedPathLabel.Name = "dropboxFixedPathLabel";
            this.dropboxFixedPathLabel.Size = new System.Drawing.Size(35, 13);
            this.dropboxFixedPathLabel.TabIndex = 28;
            this.dropboxFixedPathLabel.Text = "label1";
            // 
            // connectToDropboxButton
            // 
            this.connectToDropboxButton.Location = new System.Drawing.Point(453, 84);
            this.connectToDropboxButton.Name = "connectToDropboxButton";
            this.connectToDropboxButton.Size = new System.Drawing.Size(114, 23);
            this.connectToDropboxButton.TabIndex = 29;
            this.connectToDropboxButton.Text = "Connect to Dropbox";
            this.connectToDropboxButton.UseVisualStyleBackColor = true;
            // 
            // testNowButton
            // 
            this.testNowButton.Location = new System.Drawing.Point(246, 144);
            this.testNowButton.Name = "testNowButton";
            this.testNowButton.Size = new System.Drawing.Size(75, 23);
            this.testNowButton.TabIndex = 33;
            this.testNowButton.Text = "Test Now";
            this.testNowButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(411, 144);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 32;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(492, 144);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 31;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // verifyAccessCheckBox
            // 
            this.verifyAccessCheckBox.AutoSize = true;
            this.verifyAccessCheckBox.Checked = true;
            this.verifyAccessCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.verifyAccessCheckBox.Location = new System.Drawing.Point(13, 147);
            this.verifyAccessCheckBox.Name = "verifyAccessCheckBox";
            this.verifyAccessCheckBox.Size = new System.Drawing.Size(227, 17);
            this.verifyAccessCheckBox.TabIndex = 30;
            this.verifyAccessCheckBox.Text = "Verify destination access upon clicking OK";
            this.verifyAccessCheckBox.UseVisualStyleBackColor = true;
            // 
            // AddDropboxBackupDestinationView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(579, 178);
            this.Controls.Add(this.testNowButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.verifyAccessCheckBox);
            this.Controls.Add(this.connectToDropboxButton);
            this.Controls.Add(this.dropboxFixedPathLabel);
            this.Controls.Add(this.dropboxChangeablePathTextBox);
            this.Controls.Add(this.dropboxPathLabel);
            this.Controls.Add(this.backupDestinationNameLabel);
            this.Controls.Add(this.backupDestinationNameTextBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "AddDropboxBackupDestinationView";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Disabled shows the already-connected caption; enabled restores the connect caption, the
        /// same state ShowView resets to.
        /// </summary>
        public void SetConnectToDropboxButtonState(Boolean enabled)
        {
            this.connectToDropboxButton.Enabled = enabled;
            if (enabled)
                this.connectToDropboxButton.Text = this.texts.ConnectToDropboxButton;
            else
                this.connectToDropboxButton.Text = this.texts.AlreadyConnectedToDropboxButton;
        }
    }
}
