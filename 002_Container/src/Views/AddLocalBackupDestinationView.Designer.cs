using System.Windows.Forms;
using Utils;
using Container.Views.Interfaces;
using System.IO;

namespace Container.Views
{
    public class AddLocalBackupDestinationView : Form, IAddLocalBackupDestinationView
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        public AddLocalBackupDestinationView()
        {
            InitializeComponent();
            this.localDestinationTextBox.TextChanged += TextBox_TextChanged;
            this.backupDestinationNameTextBox.TextChanged += TextBox_TextChanged;
            this.testNowButton.Enabled = false;
            this.okButton.Enabled = false;
            this.verifyAccessCheckBox.Enabled = false;

            this.testNowButton.Click += async (o, e) =>
            {
                var args = new AccessibilityTestArgs(localDestinationTextBox.Text, false);
                TestAccessibility?.Invoke(args);
                await args.Result;
            };


            this.FormClosing += (o, e) =>
            {
                if (!this.Modal && e.CloseReason == CloseReason.UserClosing)
                {
                    e.Cancel = true;
                    this.Hide();
                }
            };
        }

        public void ShowView(string defaultName)
        {
            localDestinationTextBox.WaterMarkText = @"C:\MyBackup\MyApp";
            backupDestinationNameTextBox.Text = defaultName;
            this.StartPosition = FormStartPosition.CenterScreen;
            ShowDialog();
        }

        public event System.Action<string,string> BackupDestinationConfigured;

        public event System.Action<AccessibilityTestArgs> TestAccessibility;


        private void chooseLocalButton_Click(object sender, System.EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.SelectedPath = localDestinationTextBox.Text;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    dialog.ShowNewFolderButton = true;
                    localDestinationTextBox.Text = dialog.SelectedPath;
                }
            }
        }

        private async void okButton_Click(object sender, System.EventArgs e)
        {
            if (this.verifyAccessCheckBox.Checked)
            {
                var args = new AccessibilityTestArgs(localDestinationTextBox.Text, true);
                TestAccessibility?.Invoke(args);
                if (await args.Result)
                {
                    BackupDestinationConfigured?.Invoke(this.backupDestinationNameTextBox.Text, this.localDestinationTextBox.Text);
                    this.Close();
                }
            }
            else
            {
                BackupDestinationConfigured?.Invoke(this.backupDestinationNameTextBox.Text, this.localDestinationTextBox.Text);
                this.Close();
            }
        }

        private void cancelButton_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        private void TextBox_TextChanged(object sender, System.EventArgs e)
        {
            bool enabled = !string.IsNullOrEmpty(localDestinationTextBox.Text) && Path.IsPathRooted(localDestinationTextBox.Text)
                && !string.IsNullOrEmpty(backupDestinationNameTextBox.Text);
            this.testNowButton.Enabled = enabled;
            this.okButton.Enabled = enabled;
            this.verifyAccessCheckBox.Enabled = enabled;
        }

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.testNowButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.verifyAccessCheckBox = new System.Windows.Forms.CheckBox();
            this.chooseLocalButton = new System.Windows.Forms.Button();
            this.localDestinationTextBox = new WaterMarkTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.backupDestinationNameTextBox = new WaterMarkTextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // testNowButton
            // 
            this.testNowButton.Location = new System.Drawing.Point(239, 126);
            this.testNowButton.Name = "testNowButton";
            this.testNowButton.Size = new System.Drawing.Size(75, 23);
            this.testNowButton.TabIndex = 20;
            this.testNowButton.Text = "Test Now";
            this.testNowButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(338, 126);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 19;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(419, 126);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 18;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // verifyAccessCheckBox
            // 
            this.verifyAccessCheckBox.AutoSize = true;
            this.verifyAccessCheckBox.Checked = true;
            this.verifyAccessCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.verifyAccessCheckBox.Location = new System.Drawing.Point(11, 130);
            this.verifyAccessCheckBox.Name = "verifyAccessCheckBox";
            this.verifyAccessCheckBox.Size = new System.Drawing.Size(227, 17);
            this.verifyAccessCheckBox.TabIndex = 17;
            this.verifyAccessCheckBox.Text = "Verify destination access upon clicking OK";
            this.verifyAccessCheckBox.UseVisualStyleBackColor = true;
            // 
            // chooseLocalButton
            // 
            this.chooseLocalButton.Location = new System.Drawing.Point(419, 83);
            this.chooseLocalButton.Name = "chooseLocalButton";
            this.chooseLocalButton.Size = new System.Drawing.Size(75, 23);
            this.chooseLocalButton.TabIndex = 16;
            this.chooseLocalButton.Text = "Choose...";
            this.chooseLocalButton.UseVisualStyleBackColor = true;
            this.chooseLocalButton.Click += new System.EventHandler(this.chooseLocalButton_Click);
            // 
            // localDestinationTextBox
            // 
            this.localDestinationTextBox.Location = new System.Drawing.Point(9, 85);
            this.localDestinationTextBox.Name = "localDestinationTextBox";
            this.localDestinationTextBox.Size = new System.Drawing.Size(404, 20);
            this.localDestinationTextBox.TabIndex = 15;
            this.localDestinationTextBox.WaterMarkColor = System.Drawing.Color.Gray;
            this.localDestinationTextBox.WaterMarkText = "Water Mark";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 63);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(190, 13);
            this.label1.TabIndex = 21;
            this.label1.Text = "Local or external disk drive destination:";
            // 
            // backupDestinationNameTextBox
            // 
            this.backupDestinationNameTextBox.Location = new System.Drawing.Point(9, 31);
            this.backupDestinationNameTextBox.Name = "backupDestinationNameTextBox";
            this.backupDestinationNameTextBox.Size = new System.Drawing.Size(484, 20);
            this.backupDestinationNameTextBox.TabIndex = 22;
            this.backupDestinationNameTextBox.WaterMarkColor = System.Drawing.Color.Gray;
            this.backupDestinationNameTextBox.WaterMarkText = "Water Mark";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(8, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(130, 13);
            this.label2.TabIndex = 23;
            this.label2.Text = "Backup destination name:";
            // 
            // AddLocalBackupDestinationView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(503, 158);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.backupDestinationNameTextBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.testNowButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.verifyAccessCheckBox);
            this.Controls.Add(this.chooseLocalButton);
            this.Controls.Add(this.localDestinationTextBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "AddLocalBackupDestinationView";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Configure Local Backup Destination";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Button testNowButton;
        private Button okButton;
        private Button cancelButton;
        private CheckBox verifyAccessCheckBox;
        private Button chooseLocalButton;
        private WaterMarkTextBox localDestinationTextBox;
        private Label label1;
        private WaterMarkTextBox backupDestinationNameTextBox;
        private Label label2;
    }
}
