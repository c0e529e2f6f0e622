using System;
using System.Drawing;
using System.Windows.Forms;
using Utils;

namespace Container.StatusControl
{
    /// <summary>
    /// Status tab. The engine and the licence thread report from background threads, so every
    /// setter shows its change on the view's own UI thread.
    /// </summary>
    public class StatusView : UserControl, IStatusView
    {
        private System.ComponentModel.IContainer components = null;
        private Label stateLabel;
        private Label stateValueLabel;
        private Label lastBackupLabel;
        private Label lastBackupValueLabel;
        private Label nextBackupLabel;
        private Label nextBackupValueLabel;
        private Label lastRunSizeLabel;
        private Label lastRunSizeValueLabel;
        private Label totalSizeLabel;
        private Label totalSizeValueLabel;
        private Label freeOnDiskLabel;
        private Label freeOnDiskValueLabel;
        private Button runNowButton;

        public StatusView()
        {
            // InitializeComponent has to run first, because it creates runNowButton, which the
            // Click handler below is attached to.
            this.InitializeComponent();

            this.runNowButton.Click += (o, e) =>
            {
                // A click with no subscriber does nothing.
                if (this.RunNowRequired != null)
                {
                    this.RunNowRequired();
                }
            };
        }

        public event Action RunNowRequired;

        public void SetSystemStatusText(SystemStatusText systemStatus)
        {
            // A setter may be called from a background thread. The change is then posted to the UI
            // thread and may show only after the setter returns.
            this.RunOnUiThread(() =>
            {
                this.stateValueLabel.Text = systemStatus.Text;
                // Only Error is drawn in red. Every other status resets the colour, so the red
                // does not stay once the error is gone.
                this.stateValueLabel.ForeColor = systemStatus.Status == SystemStatusText.SystemStatus.Error ? Color.Red : SystemColors.ControlText;
            });
        }

        public void SetCompletedSizeTotal(string sizeText)
        {
            this.RunOnUiThread(() => this.totalSizeValueLabel.Text = sizeText);
        }

        public void SetNextBackupText(string nextBackupText)
        {
            this.RunOnUiThread(() => this.nextBackupValueLabel.Text = nextBackupText);
        }

        public void SetLastBackupText(string lastBackupText)
        {
            this.RunOnUiThread(() => this.lastBackupValueLabel.Text = lastBackupText);
        }

        public void SetBackedOnTheLastRunSize(string sizeText)
        {
            this.RunOnUiThread(() => this.lastRunSizeValueLabel.Text = sizeText);
        }

        public void SetFreeOnDiskSize(string sizeText)
        {
            this.RunOnUiThread(() => this.freeOnDiskValueLabel.Text = sizeText);
        }

        /// <summary>
        /// The button starts disabled in InitializeComponent, so Run now cannot be clicked until
        /// this is called with true.
        /// </summary>
        public void SetButtonEnabled(bool enabled)
        {
            this.RunOnUiThread(() => this.runNowButton.Enabled = enabled);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The labels and the button are in Controls, and base.Dispose disposes them along with
            // this control.
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.stateLabel = new System.Windows.Forms.Label();
            this.stateValueLabel = new System.Windows.Forms.Label();
            this.lastBackupLabel = new System.Windows.Forms.Label();
            this.lastBackupValueLabel = new System.Windows.Forms.Label();
            this.nextBackupLabel = new System.Windows.Forms.Label();
            this.nextBackupValueLabel = new System.Windows.Forms.Label();
            this.lastRunSizeLabel = new System.Windows.Forms.Label();
            this.lastRunSizeValueLabel = new System.Windows.Forms.Label();
            this.totalSizeLabel = new System.Windows.Forms.Label();
            this.totalSizeValueLabel = new System.Windows.Forms.Label();
            this.freeOnDiskLabel = new System.Windows.Forms.Label();
            this.freeOnDiskValueLabel = new System.Windows.Forms.Label();
            this.runNowButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // stateLabel
            // 
            this.stateLabel.AutoSize = true;
            this.stateLabel.Location = new System.Drawing.Point(8, 8);
            this.stateLabel.Name = "stateLabel";
            this.stateLabel.Size = new System.Drawing.Size(35, 13);
            this.stateLabel.TabIndex = 0;
            this.stateLabel.Text = "State:";
            // 
            // stateValueLabel
            // 
            this.stateValueLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.stateValueLabel.AutoEllipsis = true;
            this.stateValueLabel.Location = new System.Drawing.Point(140, 8);
            this.stateValueLabel.Name = "stateValueLabel";
            this.stateValueLabel.Size = new System.Drawing.Size(260, 28);
            this.stateValueLabel.TabIndex = 1;
            this.stateValueLabel.Text = "Stopped";
            // 
            // lastBackupLabel
            // 
            this.lastBackupLabel.AutoSize = true;
            this.lastBackupLabel.Location = new System.Drawing.Point(8, 40);
            this.lastBackupLabel.Name = "lastBackupLabel";
            this.lastBackupLabel.Size = new System.Drawing.Size(68, 13);
            this.lastBackupLabel.TabIndex = 2;
            this.lastBackupLabel.Text = "Last backup:";
            // 
            // lastBackupValueLabel
            // 
            this.lastBackupValueLabel.AutoSize = true;
            this.lastBackupValueLabel.Location = new System.Drawing.Point(140, 40);
            this.lastBackupValueLabel.Name = "lastBackupValueLabel";
            this.lastBackupValueLabel.Size = new System.Drawing.Size(10, 13);
            this.lastBackupValueLabel.TabIndex = 3;
            this.lastBackupValueLabel.Text = "-";
            // 
            // nextBackupLabel
            // 
            this.nextBackupLabel.AutoSize = true;
            this.nextBackupLabel.Location = new System.Drawing.Point(8, 62);
            this.nextBackupLabel.Name = "nextBackupLabel";
            this.nextBackupLabel.Size = new System.Drawing.Size(70, 13);
            this.nextBackupLabel.TabIndex = 4;
            this.nextBackupLabel.Text = "Next backup:";
            // 
            // nextBackupValueLabel
            // 
            this.nextBackupValueLabel.AutoSize = true;
            this.nextBackupValueLabel.Location = new System.Drawing.Point(140, 62);
            this.nextBackupValueLabel.Name = "nextBackupValueLabel";
            this.nextBackupValueLabel.Size = new System.Drawing.Size(10, 13);
            this.nextBackupValueLabel.TabIndex = 5;
            this.nextBackupValueLabel.Text = "-";
            // 
            // lastRunSizeLabel
            // 
            this.lastRunSizeLabel.AutoSize = true;
            this.lastRunSizeLabel.Location = new System.Drawing.Point(8, 84);
            this.lastRunSizeLabel.Name = "lastRunSizeLabel";
            this.lastRunSizeLabel.Size = new System.Drawing.Size(98, 13);
            this.lastRunSizeLabel.TabIndex = 6;
            this.lastRunSizeLabel.Text = "Size of the last run:";
            // 
            // lastRunSizeValueLabel
            // 
            this.lastRunSizeValueLabel.AutoSize = true;
            this.lastRunSizeValueLabel.Location = new System.Drawing.Point(140, 84);
            this.lastRunSizeValueLabel.Name = "lastRunSizeValueLabel";
            this.lastRunSizeValueLabel.Size = new System.Drawing.Size(10, 13);
            this.lastRunSizeValueLabel.TabIndex = 7;
            this.lastRunSizeValueLabel.Text = "-";
            // 
            // totalSizeLabel
            // 
            this.totalSizeLabel.AutoSize = true;
            this.totalSizeLabel.Location = new System.Drawing.Point(8, 106);
            this.totalSizeLabel.Name = "totalSizeLabel";
            this.totalSizeLabel.Size = new System.Drawing.Size(83, 13);
            this.totalSizeLabel.TabIndex = 8;
            this.totalSizeLabel.Text = "Total backed up:";
            // 
            // totalSizeValueLabel
            // 
            this.totalSizeValueLabel.AutoSize = true;
            this.totalSizeValueLabel.Location = new System.Drawing.Point(140, 106);
            this.totalSizeValueLabel.Name = "totalSizeValueLabel";
            this.totalSizeValueLabel.Size = new System.Drawing.Size(10, 13);
            this.totalSizeValueLabel.TabIndex = 9;
            this.totalSizeValueLabel.Text = "-";
            // 
            // freeOnDiskLabel
            // 
            this.freeOnDiskLabel.AutoSize = true;
            this.freeOnDiskLabel.Location = new System.Drawing.Point(8, 128);
            this.freeOnDiskLabel.Name = "freeOnDiskLabel";
            this.freeOnDiskLabel.Size = new System.Drawing.Size(94, 13);
            this.freeOnDiskLabel.TabIndex = 10;
            this.freeOnDiskLabel.Text = "Free space on disk:";
            // 
            // freeOnDiskValueLabel
            // 
            this.freeOnDiskValueLabel.AutoSize = true;
            this.freeOnDiskValueLabel.Location = new System.Drawing.Point(140, 128);
            this.freeOnDiskValueLabel.Name = "freeOnDiskValueLabel";
            this.freeOnDiskValueLabel.Size = new System.Drawing.Size(10, 13);
            this.freeOnDiskValueLabel.TabIndex = 11;
            this.freeOnDiskValueLabel.Text = "-";
            // 
            // runNowButton
            // 
            this.runNowButton.Enabled = false;
            this.runNowButton.Location = new System.Drawing.Point(8, 156);
            this.runNowButton.Name = "runNowButton";
            this.runNowButton.Size = new System.Drawing.Size(100, 23);
            this.runNowButton.TabIndex = 12;
            this.runNowButton.Text = "Run now";
            this.runNowButton.UseVisualStyleBackColor = true;
            // 
            // StatusView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.stateLabel);
            this.Controls.Add(this.stateValueLabel);
            this.Controls.Add(this.lastBackupLabel);
            this.Controls.Add(this.lastBackupValueLabel);
            this.Controls.Add(this.nextBackupLabel);
            this.Controls.Add(this.nextBackupValueLabel);
            this.Controls.Add(this.lastRunSizeLabel);
            this.Controls.Add(this.lastRunSizeValueLabel);
            this.Controls.Add(this.totalSizeLabel);
            this.Controls.Add(this.totalSizeValueLabel);
            this.Controls.Add(this.freeOnDiskLabel);
            this.Controls.Add(this.freeOnDiskValueLabel);
            this.Controls.Add(this.runNowButton);
            this.Name = "StatusView";
            this.Size = new System.Drawing.Size(408, 190);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
