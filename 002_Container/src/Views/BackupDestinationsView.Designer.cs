using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;
using Container.Services.BackupEngine.BackupDestinations;
using Container.StaticData;

namespace Container.Views
{
    public class BackupDestinationsView : Form, Interfaces.IBackupDestinationsView
    {
        private Button addBackupDestinationButton;
        private Button closeButton;
        private Button removeButton;
        private DataGridView destinationsDataGridView;

        public event Action AddBackupDestination;

        public void SetBackupDestinations(ReadOnlyCollection<IBackupDestination> backupDestinations)
        {
            // A change committed by this grid's own edit is shown already; replacing the source
            // inside that edit would end the edit again and commit the change once more.
            if (this.destinationsDataGridView.IsCurrentCellInEditMode)
            {
                return;
            }

            this.destinationsDataGridView.DataSource = new BackupDestinationList(backupDestinations);
            this.destinationsDataGridView.ClearSelection();
        }

        protected override void OnShown(EventArgs e)
        {
            destinationsDataGridView.ClearSelection();
            base.OnShown(e);
        }

        public event Action<IBackupDestination> RemoveBackupDestination;

        private System.ComponentModel.IContainer components = null;

        public BackupDestinationsView(string removeBackupDestinationConfirmationF, string removeBackupDestinationConfirmationCaption)
        {
            InitializeComponent();
            CreateDataGridView();
            this.addBackupDestinationButton.Click += (o, e) =>
            {
                AddBackupDestination?.Invoke();
            };

            this.closeButton.Click += (o, e) => Close();

            this.FormClosing += (o, e) =>
            {
                if (!this.Modal && e.CloseReason == CloseReason.UserClosing)
                {
                    e.Cancel = true;
                    this.Hide();
                }
            };

            this.removeButton.Click += (o, e) =>
            {
                var selectedRows = this.destinationsDataGridView.SelectedRows;
                if (selectedRows.Count > 0)
                {
                    var backupDestination = (BackupDestination)selectedRows[0].DataBoundItem;
                    if (MessageBox.Show(string.Format(removeBackupDestinationConfirmationF, backupDestination.Name), removeBackupDestinationConfirmationCaption, MessageBoxButtons.OKCancel) == DialogResult.OK)
                    {
                        RemoveBackupDestination?.Invoke(backupDestination);
                    }
                }
            };
        }

        private void CreateDataGridView()
        {
            destinationsDataGridView.AutoGenerateColumns = false;
            destinationsDataGridView.RowHeadersVisible = false;
            destinationsDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            destinationsDataGridView.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
            destinationsDataGridView.AllowUserToResizeRows = false;
            destinationsDataGridView.MultiSelect = false;

            DataGridViewTextBoxColumn nameColumn = new DataGridViewTextBoxColumn();
            nameColumn.DataPropertyName = "Name";
            nameColumn.HeaderText = "Name";
            nameColumn.Name = "Name";
            nameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            nameColumn.FillWeight = 40;
            this.destinationsDataGridView.Columns.Add(nameColumn);

            DataGridViewTextBoxColumn fullPathColumn = new DataGridViewTextBoxColumn();
            fullPathColumn.DataPropertyName = "Summary";
            fullPathColumn.HeaderText = "Summary";
            fullPathColumn.Name = "FullPath";
            fullPathColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            fullPathColumn.FillWeight = 35;
            this.destinationsDataGridView.Columns.Add(fullPathColumn);

            DataGridViewTextBoxColumn backupDestinationTypeColumn = new DataGridViewTextBoxColumn();
            backupDestinationTypeColumn.DataPropertyName = "Type";
            backupDestinationTypeColumn.HeaderText = "Type";
            backupDestinationTypeColumn.Name = "Type";
            backupDestinationTypeColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            backupDestinationTypeColumn.FillWeight = 20;
            this.destinationsDataGridView.Columns.Add(backupDestinationTypeColumn);

            DataGridViewCheckBoxColumn enabledColumn = new DataGridViewCheckBoxColumn();
            enabledColumn.DataPropertyName = "Enabled";
            enabledColumn.HeaderText = "Enabled";
            enabledColumn.Name = "Enabled";
            enabledColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            enabledColumn.FillWeight = 30;
            this.destinationsDataGridView.Columns.Add(enabledColumn);

            destinationsDataGridView.SelectionChanged += DestinationsDataGridView_SelectionChanged;
        }

        void DestinationsDataGridView_SelectionChanged(object sender, EventArgs e)
        {
            var selectedRows = this.destinationsDataGridView.SelectedRows;
            if (selectedRows.Count == 1)
            {
                this.removeButton.Enabled = true;
            }
            else
            {
                this.removeButton.Enabled = false;
            }
        }

        public void ShowView()
        {
            StartPosition = FormStartPosition.CenterParent;
            ShowDialog();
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

        /// <summary>
        /// Gives the grid the columns of IBackupDestination itself; Mono otherwise takes them from the
        /// first item's class and fails on a destination of another type.
        /// </summary>
        private class BackupDestinationList : List<IBackupDestination>, ITypedList
        {
            public BackupDestinationList(IEnumerable<IBackupDestination> backupDestinations)
                : base(backupDestinations)
            {
            }

            public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
            {
                return TypeDescriptor.GetProperties(typeof(IBackupDestination));
            }

            public string GetListName(PropertyDescriptor[] listAccessors)
            {
                return typeof(IBackupDestination).Name;
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.addBackupDestinationButton = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            this.removeButton = new System.Windows.Forms.Button();
            this.destinationsDataGridView = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.destinationsDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // addBackupDestinationButton
            // 
            this.addBackupDestinationButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.addBackupDestinationButton.Location = new System.Drawing.Point(11, 259);
            this.addBackupDestinationButton.Name = "addBackupDestinationButton";
            this.addBackupDestinationButton.Size = new System.Drawing.Size(158, 23);
            this.addBackupDestinationButton.TabIndex = 1;
            this.addBackupDestinationButton.Text = "Add Backup Destination...";
            this.addBackupDestinationButton.UseVisualStyleBackColor = true;
            // 
            // closeButton
            // 
            this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.closeButton.Location = new System.Drawing.Point(480, 259);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(75, 23);
            this.closeButton.TabIndex = 2;
            this.closeButton.Text = "Close";
            this.closeButton.UseVisualStyleBackColor = true;
            // 
            // removeButton
            // 
            this.removeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.removeButton.Location = new System.Drawing.Point(175, 259);
            this.removeButton.Name = "removeButton";
            this.removeButton.Size = new System.Drawing.Size(75, 23);
            this.removeButton.TabIndex = 4;
            this.removeButton.Text = "Remove...";
            this.removeButton.Enabled = false;
            this.removeButton.UseVisualStyleBackColor = true;
            // 
            // destinationsDataGridView
            // 
            this.destinationsDataGridView.AllowUserToOrderColumns = true;
            this.destinationsDataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.destinationsDataGridView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.destinationsDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.destinationsDataGridView.Location = new System.Drawing.Point(12, 12);
            this.destinationsDataGridView.Name = "destinationsDataGridView";
            this.destinationsDataGridView.Size = new System.Drawing.Size(543, 241);
            this.destinationsDataGridView.TabIndex = 5;
            // 
            // BackupDestinationsView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(567, 294);
            this.Controls.Add(this.destinationsDataGridView);
            this.Controls.Add(this.removeButton);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.addBackupDestinationButton);
            this.Name = "BackupDestinationsView";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Backup Destinations";
            ((System.ComponentModel.ISupportInitialize)(this.destinationsDataGridView)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
