/*
 * Feedback dialog whose one button raises the Send event for the presenter to handle. The
 * presenter drives it through the setter and state methods. After a successful send the text box
 * is hidden and the button reads OK, while message boxes report validation and send failures.
 */
using Container.Views;
using System;
using System.Windows.Forms;

namespace Container.HelpControl.Feedback
{
    public class SendFeedbackView : CommonView, ISendFeedbackView
    {
        private TextBox detailsTextBox;
        private Label feedbackTextLabel;
        private Button sendButton;
        /// <summary>
        /// Caption saved by StartSendingState so StopSendingState can put it back; empty until the
        /// first send starts.
        /// </summary>
        private String sendButtonText = String.Empty;

        public SendFeedbackView()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.sendButton = new System.Windows.Forms.Button();
            this.detailsTextBox = new System.Windows.Forms.TextBox();
            this.feedbackTextLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // sendButton
            // 
            this.sendButton.Location = new System.Drawing.Point(211, 515);
            this.sendButton.Name = "sendButton";
            this.sendButton.Size = new System.Drawing.Size(75, 23);
            this.sendButton.TabIndex = 1;
            this.sendButton.Text = "Send";
            this.sendButton.UseVisualStyleBackColor = true;
            this.sendButton.Click += new System.EventHandler(this.sendButtonClick);
            // 
            // detailsTextBox
            // 
            this.detailsTextBox.Location = new System.Drawing.Point(12, 34);
            this.detailsTextBox.Multiline = true;
            this.detailsTextBox.Name = "detailsTextBox";
            this.detailsTextBox.Size = new System.Drawing.Size(472, 472);
            this.detailsTextBox.TabIndex = 0;
            // 
            // feedbackTextLabel
            // 
            this.feedbackTextLabel.AutoSize = true;
            this.feedbackTextLabel.Location = new System.Drawing.Point(12, 18);
            this.feedbackTextLabel.Name = "feedbackTextLabel";
            this.feedbackTextLabel.Size = new System.Drawing.Size(35, 13);
            this.feedbackTextLabel.TabIndex = 2;
            this.feedbackTextLabel.Text = "label1";
            // 
            // SendFeedbackView
            // 
            this.ClientSize = new System.Drawing.Size(496, 550);
            this.Controls.Add(this.feedbackTextLabel);
            this.Controls.Add(this.detailsTextBox);
            this.Controls.Add(this.sendButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SendFeedbackView";
            this.ShowInTaskbar = false;
            this.Text = "";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private void sendButtonClick(object sender, EventArgs e)
        {
            // Send is raised without a null check, so the presenter must subscribe before the
            // first click.
            this.Send();
        }

        public String GetDetails()
        {
            return detailsTextBox.Text;
        }

        public void ShowValidationError(string headerText, string validationMessage, string validationCaption)
        {
            MessageBox2.ShowMessage(headerText, validationMessage, validationCaption);
        }

        public void ShowView()
        {
            // A call with no arguments picks this overload over CommonView.ShowView(bool), so the
            // dialog opens with no owner and skips the Initialized check.
            this.ShowDialog();
        }

        public void CloseView()
        {
            // Goes through CommonView's FormClosing handler, which ends the modal dialog and
            // keeps the instance.
            this.Close();
        }

        public void SetFormHeaderText(string text)
        {
            this.Text = text;
        }

        public void SetFeedbackLabelText(string text)
        {
            this.feedbackTextLabel.Text = text;
        }

        public void SetHeaderIcon(System.Drawing.Icon icon)
        {
            this.Icon = icon;
        }

        public void SuccessSend(string message)
        {
            this.feedbackTextLabel.Text = message;
            this.detailsTextBox.Visible = false;
            this.sendButton.Text = "OK";
        }

        public void ShowFailureSend(string headerText, string textBeforeLink, string onlineLink, string textAfterLink, string formCaption)
        {
            MessageBox2.ShowMessageWithLink(headerText, textBeforeLink, onlineLink, textAfterLink, formCaption);
        }

        public event Action Send;

        public void StartSendingState()
        {
            this.detailsTextBox.ReadOnly = true;
            this.sendButton.Enabled = false;
            // Saved before replacement, so StopSendingState restores whatever the button showed,
            // which is Send on a first attempt.
            this.sendButtonText = this.sendButton.Text;
            this.sendButton.Text = "Sending...";
        }

        public void StopSendingState()
        {
            this.detailsTextBox.ReadOnly = false;
            this.sendButton.Enabled = true;
            this.sendButton.Text = this.sendButtonText;
        }
    }
}
