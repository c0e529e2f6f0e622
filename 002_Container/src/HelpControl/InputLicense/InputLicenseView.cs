using System;
using System.Windows.Forms;
using Container.Views;

namespace Container.HelpControl.InputLicense
{
    /// <summary>
    /// Licence key entry dialog; OK raises KeyInserted and the presenter decides whether it closes.
    /// </summary>
    internal class InputLicenseView : CommonView, IInputLicenseView
    {
        private Label keyLabel;
        private TextBox keyTextBox;
        private Button okButton;
        private Button cancelButton;

        public event Action KeyInserted;

        public InputLicenseView()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.keyLabel = new System.Windows.Forms.Label();
            this.keyTextBox = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // keyLabel
            // 
            this.keyLabel.AutoSize = true;
            this.keyLabel.Location = new System.Drawing.Point(12, 15);
            this.keyLabel.Name = "keyLabel";
            this.keyLabel.Size = new System.Drawing.Size(116, 13);
            this.keyLabel.TabIndex = 0;
            this.keyLabel.Text = "Enter your license key:";
            // 
            // keyTextBox
            // 
            this.keyTextBox.Location = new System.Drawing.Point(12, 34);
            this.keyTextBox.Name = "keyTextBox";
            this.keyTextBox.Size = new System.Drawing.Size(355, 20);
            this.keyTextBox.TabIndex = 1;
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(211, 66);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(292, 66);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // InputLicenseView
            // 
            this.ClientSize = new System.Drawing.Size(379, 101);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.keyTextBox);
            this.Controls.Add(this.keyLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InputLicenseView";
            this.ShowInTaskbar = false;
            this.Text = "License key";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public string Key
        {
            get
            {
                // The text as typed, untrimmed; the controller judges it.
                return this.keyTextBox.Text;
            }
        }

        public void ShowView()
        {
            // Modal with no owner. It returns when CloseView runs, from either button, or when the
            // window is closed.
            this.ShowDialog();
        }

        public void CloseView()
        {
            // CommonView lets a modal form close, which ends ShowDialog and keeps the instance.
            this.Close();
        }

        public void ShowError(string message)
        {
            MessageBox2.ShowMessage(message, string.Empty, "Information");
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Does not close the dialog; the presenter closes it once the key is accepted.
            this.KeyInserted?.Invoke();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.CloseView();
        }
    }
}
