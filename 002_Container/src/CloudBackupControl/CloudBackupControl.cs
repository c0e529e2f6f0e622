using System.Windows.Forms;

namespace Container.CloudBackupControl
{
    /// <summary>
    /// Content of the cloud backup page; the page is not among the main window's tabs, so it holds
    /// nothing yet.
    /// </summary>
    public class CloudBackupControl : UserControl
    {
        private System.ComponentModel.IContainer components = null;

        public CloudBackupControl()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // CloudBackupControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "CloudBackupControl";
            this.Size = new System.Drawing.Size(408, 190);
            this.ResumeLayout(false);

        }
    }
}
