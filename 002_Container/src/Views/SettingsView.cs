using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Container.Views.Interfaces;

namespace Container.Views
{
    /// <summary>
    /// Settings tab: the backup period and the destinations button above the splitter, the
    /// product's custom settings group below it.
    /// </summary>
    public class SettingsView : UserControl, ISettingsView
    {
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Public because the main form places the splitter.
        /// </summary>
        public SplitContainer splitContainer1;
        private Label backupPeriodLabel;
        private ComboBox backupPeriodComboBox;
        private Button backupDestinationsButton;
        private GroupBox customSettingsGroupBox;

        public SettingsView()
        {
            this.InitializeComponent();

            this.backupDestinationsButton.Click += (o, e) =>
            {
                // The null check is needed because an event with no subscribers is null, and
                // raising it would throw.
                if (this.ShowBackupDestinationsRequested != null)
                {
                    this.ShowBackupDestinationsRequested();
                }
            };
        }

        public event Action ShowBackupDestinationsRequested;

        public event Action<string> BackupPeriodChanged;

        /// <summary>
        /// The period handler is attached after the current period is selected, so only a new
        /// choice raises BackupPeriodChanged.
        /// </summary>
        public void Setup(List<string> backupPeriods, string currentBackupPeriod, string customSettingsGroupBoxName, ICustomSettingsView control)
        {
            this.backupPeriodComboBox.Items.Clear();
            this.backupPeriodComboBox.Items.AddRange(backupPeriods.ToArray());
            this.backupPeriodComboBox.SelectedItem = currentBackupPeriod;
            this.backupPeriodComboBox.SelectedIndexChanged += (o, e) =>
            {
                if (this.BackupPeriodChanged != null)
                {
                    this.BackupPeriodChanged((string)this.backupPeriodComboBox.SelectedItem);
                }
            };

            this.customSettingsGroupBox.Text = customSettingsGroupBoxName;
            // Without a control, the group box stays hidden as InitializeComponent leaves it, and
            // only its caption is set.
            if (control != null)
            {
                // The ICustomSettingsView must also be a Control, or this cast throws
                // InvalidCastException.
                Control customSettingsControl = (Control)control;
                // Filling the group box keeps the control sized with the lower splitter panel.
                customSettingsControl.Dock = DockStyle.Fill;
                this.customSettingsGroupBox.Controls.Add(customSettingsControl);
                this.customSettingsGroupBox.Visible = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components is never created in this class, so it stays null and is skipped.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.backupPeriodLabel = new System.Windows.Forms.Label();
            this.backupPeriodComboBox = new System.Windows.Forms.ComboBox();
            this.backupDestinationsButton = new System.Windows.Forms.Button();
            this.customSettingsGroupBox = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.backupPeriodLabel);
            this.splitContainer1.Panel1.Controls.Add(this.backupPeriodComboBox);
            this.splitContainer1.Panel1.Controls.Add(this.backupDestinationsButton);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.customSettingsGroupBox);
            this.splitContainer1.Size = new System.Drawing.Size(408, 190);
            this.splitContainer1.SplitterDistance = 95;
            this.splitContainer1.TabIndex = 0;
            // 
            // backupPeriodLabel
            // 
            this.backupPeriodLabel.AutoSize = true;
            this.backupPeriodLabel.Location = new System.Drawing.Point(8, 12);
            this.backupPeriodLabel.Name = "backupPeriodLabel";
            this.backupPeriodLabel.Size = new System.Drawing.Size(80, 13);
            this.backupPeriodLabel.TabIndex = 0;
            this.backupPeriodLabel.Text = "Backup period:";
            // 
            // backupPeriodComboBox
            // 
            this.backupPeriodComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.backupPeriodComboBox.FormattingEnabled = true;
            this.backupPeriodComboBox.Location = new System.Drawing.Point(140, 9);
            this.backupPeriodComboBox.Name = "backupPeriodComboBox";
            this.backupPeriodComboBox.Size = new System.Drawing.Size(121, 21);
            this.backupPeriodComboBox.TabIndex = 1;
            // 
            // backupDestinationsButton
            // 
            this.backupDestinationsButton.Location = new System.Drawing.Point(8, 42);
            this.backupDestinationsButton.Name = "backupDestinationsButton";
            this.backupDestinationsButton.Size = new System.Drawing.Size(150, 23);
            this.backupDestinationsButton.TabIndex = 2;
            this.backupDestinationsButton.Text = "Backup destinations...";
            this.backupDestinationsButton.UseVisualStyleBackColor = true;
            // 
            // customSettingsGroupBox
            // 
            this.customSettingsGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.customSettingsGroupBox.Location = new System.Drawing.Point(0, 0);
            this.customSettingsGroupBox.Name = "customSettingsGroupBox";
            this.customSettingsGroupBox.Size = new System.Drawing.Size(408, 91);
            this.customSettingsGroupBox.TabIndex = 0;
            this.customSettingsGroupBox.TabStop = false;
            this.customSettingsGroupBox.Visible = false;
            // 
            // SettingsView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "SettingsView";
            this.Size = new System.Drawing.Size(408, 190);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
