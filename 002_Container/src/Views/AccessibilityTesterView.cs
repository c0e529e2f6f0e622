using System;
using System.Windows.Forms;
using Container.StaticData;
using Container.Views.Interfaces;

namespace Container.Views
{
    /// <summary>
    /// Small window showing a destination test: in progress, then its outcome. It is shown without
    /// blocking, because the presenter awaits the test after showing it.
    /// </summary>
    public class AccessibilityTesterView : CommonView, IAccessibilityTesterView
    {
        private Label messageLabel;
        private Button okButton;
        /// <summary>
        /// This stays null until Initialize runs, and the Show methods read it, so Initialize must
        /// come first.
        /// </summary>
        private ITexts texts = null;

        protected override bool Initialized { get; set; }

        public AccessibilityTesterView()
        {
            this.InitializeComponent();

            // OK only hides the form, so the same instance can show the next test.
            this.okButton.Click += (o, e) => this.HideView();
        }

        public void Initialize(object parentObject, ITexts texts)
        {
            this.texts = texts;
            base.Initialize(texts.AccessibilityTesterHeaderForm, parentObject);

            // Required: CommonView.ShowView throws until this is true.
            this.Initialized = true;
        }

        public void ShowTestInProgress()
        {
            this.messageLabel.Text = this.texts.AccessibilityTestInProgress;
            // OK stays disabled while the test runs; only an outcome enables it again.
            this.okButton.Enabled = false;
            // A repeated test on a window that is already visible only changes the message.
            if (!this.Visible)
            {
                base.ShowView(false);
            }
        }

        public void ShowTestSuccess()
        {
            this.messageLabel.Text = this.texts.AccessibilityTestSuccess;
            this.okButton.Enabled = true;
        }

        public void ShowTestFailure()
        {
            this.messageLabel.Text = this.texts.AccessibilityTestFailure;
            this.okButton.Enabled = true;
        }

        public void HideView()
        {
            this.Hide();
        }

        private void InitializeComponent()
        {
            this.messageLabel = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // messageLabel
            // 
            this.messageLabel.Location = new System.Drawing.Point(12, 12);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new System.Drawing.Size(300, 40);
            this.messageLabel.TabIndex = 0;
            this.messageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // okButton
            // 
            this.okButton.Enabled = false;
            this.okButton.Location = new System.Drawing.Point(125, 60);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // AccessibilityTesterView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(324, 95);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AccessibilityTesterView";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

        }
    }
}
