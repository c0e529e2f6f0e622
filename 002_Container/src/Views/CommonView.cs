/*
 * Base form for the views. Initialize stores the title and the parent control. ShowView then opens
 * the form either as a modal dialog owned by the parent or as an owned modeless window centred
 * over it. Subclasses must set Initialized themselves after calling Initialize, because ShowView
 * throws until it is true and Initialize throws once it is.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Container.Views
{
    /// <summary>
    /// Base form: a modeless one hides on close so it can be shown again; a modal one closes.
    /// </summary>
    public class CommonView : Form, Interfaces.ICommonView
    {
        private System.ComponentModel.IContainer components = null;
        private Control ParentControl = null;

        public CommonView()
        {
            this.InitializeComponent();
            this.Initialized = false;
            this.ForceClose = false;

            // Closing by the title bar or Close() only hides a modeless form unless ForceClose is
            // true; a modal one really closes, which ends ShowDialog and keeps the instance.
            this.FormClosing += (object o, FormClosingEventArgs e) =>
            {
                if (!ForceClose && !this.Modal)
                {
                    e.Cancel = true;
                    this.Hide();
                }
            };
        }

        /// <summary>
        /// A subclass sets this to true so that a modeless form really closes instead of hiding.
        /// </summary>
        protected Boolean ForceClose { set; get; }

        protected virtual Boolean Initialized { set; get; }

        public void Initialize(String headerText, Object parent)
        {
            if (this.Initialized)
                throw new InvalidOperationException("CommonView.Initialize: Initialize is called twice");
            this.Text = headerText;
            // A modeless ShowView reads this control's location and size, so that path needs a
            // non-null parent.
            this.ParentControl = (Control)parent;
        }

        public virtual void ShowView(Boolean isDialog = true)
        {
            if (this.Initialized)
            {
                if (isDialog)
                {
                    this.ShowDialog(this.ParentControl);
                }
                else
                {
                    // Centres over the parent: a parent at X 100 and 800 wide with a 400-wide form
                    // gives 100 + 400 - 200 = 300; Y is worked out the same way from the heights.
                    this.Location = new Point(this.ParentControl.Location.X + this.ParentControl.Width/2 - this.Width/2,
                        this.ParentControl.Location.Y + this.ParentControl.Height/2 - this.Height/2);
                    // Switching from the CenterParent set in InitializeComponent to Manual makes
                    // Show use the Location computed above.
                    this.StartPosition = FormStartPosition.Manual;
                    this.Show(this.ParentControl);
                }
            }
            else
                throw new InvalidOperationException("CommonView.ShowView: Initialize hasn't been called");
        }

        protected override void Dispose(bool disposing)
        {
            // components is never assigned in the shown code, so only the base disposal runs
            // unless a subclass adds components.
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
            // CommonView
            // 
            this.StartPosition = FormStartPosition.CenterParent;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(427, 98);
            this.Name = "BaseForm";
            this.Text = "BaseForm";
            this.Icon = global::Container.Properties.Resources.ObladexForEvernote;
            this.ResumeLayout(false);

        }
    }
}
