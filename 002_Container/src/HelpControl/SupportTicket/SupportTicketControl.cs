/*
 * A fixed-size Windows Forms dialog with subject, name, e-mail and details boxes and one button
 * whose Click raises Send. The getters return the boxes' current text at the moment of the call.
 * While a send runs, the boxes are read-only and the button is disabled. Success replaces the
 * fields with a message, while validation errors and failures go out through MessageBox2 as
 * separate boxes.
 */
using Container.Presenters.Interfaces;
using Container.StaticData;
using Container.Views;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Container.HelpControl.SupportTicket
{
    /// <summary>
    /// Support ticket dialog; the presenter reads the fields on Send and drives the sending,
    /// success and failure states.
    /// </summary>
    public class CreateSupportTicketView : CommonView, ICreateSupportTicketView
    {
        private Label subjectLabel;
        private TextBox subjectTextBox;
        private Label nameLabel;
        private TextBox nameTextBox;
        private Label emailLabel;
        private TextBox emailTextBox;
        private Label detailsLabel;
        private TextBox detailsTextBox;
        private Label messageLabel;
        private Button sendButton;
        /// <summary>
        /// Holds the caption saved by StartSendingState so that StopSendingState can put it back;
        /// StopSendingState must follow a StartSendingState, or the button gets this empty text.
        /// </summary>
        private String sendButtonText = String.Empty;

        public event Action Send;

        public CreateSupportTicketView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// messageLabel is placed at the same point as subjectLabel (12, 15) but starts hidden, so
        /// SuccessSend can show it where the fields were.
        /// </summary>
        private void InitializeComponent()
        {
            this.subjectLabel = new System.Windows.Forms.Label();
            this.subjectTextBox = new System.Windows.Forms.TextBox();
            this.nameLabel = new System.Windows.Forms.Label();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.emailLabel = new System.Windows.Forms.Label();
            this.emailTextBox = new System.Windows.Forms.TextBox();
            this.detailsLabel = new System.Windows.Forms.Label();
            this.detailsTextBox = new System.Windows.Forms.TextBox();
            this.messageLabel = new System.Windows.Forms.Label();
            this.sendButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // subjectLabel
            // 
            this.subjectLabel.AutoSize = true;
            this.subjectLabel.Location = new System.Drawing.Point(12, 15);
            this.subjectLabel.Name = "subjectLabel";
            this.subjectLabel.Size = new System.Drawing.Size(46, 13);
            this.subjectLabel.TabIndex = 0;
            this.subjectLabel.Text = "Subject:";
            // 
            // subjectTextBox
            // 
            this.subjectTextBox.Location = new System.Drawing.Point(84, 12);
            this.subjectTextBox.Name = "subjectTextBox";
            this.subjectTextBox.Size = new System.Drawing.Size(400, 20);
            this.subjectTextBox.TabIndex = 1;
            // 
            // nameLabel
            // 
            this.nameLabel.AutoSize = true;
            this.nameLabel.Location = new System.Drawing.Point(12, 41);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(60, 13);
            this.nameLabel.TabIndex = 2;
            this.nameLabel.Text = "Your name:";
            // 
            // nameTextBox
            // 
            this.nameTextBox.Location = new System.Drawing.Point(84, 38);
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.Size = new System.Drawing.Size(400, 20);
            this.nameTextBox.TabIndex = 3;
            // 
            // emailLabel
            // 
            this.emailLabel.AutoSize = true;
            this.emailLabel.Location = new System.Drawing.Point(12, 67);
            this.emailLabel.Name = "emailLabel";
            this.emailLabel.Size = new System.Drawing.Size(39, 13);
            this.emailLabel.TabIndex = 4;
            this.emailLabel.Text = "E-mail:";
            // 
            // emailTextBox
            // 
            this.emailTextBox.Location = new System.Drawing.Point(84, 64);
            this.emailTextBox.Name = "emailTextBox";
            this.emailTextBox.Size = new System.Drawing.Size(400, 20);
            this.emailTextBox.TabIndex = 5;
            // 
            // detailsLabel
            // 
            this.detailsLabel.AutoSize = true;
            this.detailsLabel.Location = new System.Drawing.Point(12, 94);
            this.detailsLabel.Name = "detailsLabel";
            this.detailsLabel.Size = new System.Drawing.Size(139, 13);
            this.detailsLabel.TabIndex = 6;
            this.detailsLabel.Text = "Please describe your problem:";
            // 
            // detailsTextBox
            // 
            this.detailsTextBox.Location = new System.Drawing.Point(12, 110);
            this.detailsTextBox.Multiline = true;
            this.detailsTextBox.Name = "detailsTextBox";
            this.detailsTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.detailsTextBox.Size = new System.Drawing.Size(472, 300);
            this.detailsTextBox.TabIndex = 7;
            // 
            // messageLabel
            // 
            this.messageLabel.Location = new System.Drawing.Point(12, 15);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new System.Drawing.Size(472, 60);
            this.messageLabel.TabIndex = 9;
            this.messageLabel.Visible = false;
            // 
            // sendButton
            // 
            this.sendButton.Location = new System.Drawing.Point(211, 420);
            this.sendButton.Name = "sendButton";
            this.sendButton.Size = new System.Drawing.Size(75, 23);
            this.sendButton.TabIndex = 8;
            this.sendButton.Text = "Send";
            this.sendButton.UseVisualStyleBackColor = true;
            this.sendButton.Click += new System.EventHandler(this.sendButtonClick);
            // 
            // CreateSupportTicketView
            // 
            this.ClientSize = new System.Drawing.Size(496, 455);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.sendButton);
            this.Controls.Add(this.detailsTextBox);
            this.Controls.Add(this.detailsLabel);
            this.Controls.Add(this.emailTextBox);
            this.Controls.Add(this.emailLabel);
            this.Controls.Add(this.nameTextBox);
            this.Controls.Add(this.nameLabel);
            this.Controls.Add(this.subjectTextBox);
            this.Controls.Add(this.subjectLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateSupportTicketView";
            this.ShowInTaskbar = false;
            this.Text = "Create support ticket";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void sendButtonClick(object sender, EventArgs e)
        {
            // With no subscriber the click does nothing; after SuccessSend the same event fires
            // for the "OK" caption.
            this.Send?.Invoke();
        }

        public string GetSubject()
        {
            return this.subjectTextBox.Text;
        }

        public string GetDetails()
        {
            return this.detailsTextBox.Text;
        }

        public string GetName()
        {
            return this.nameTextBox.Text;
        }

        public string GetEmail()
        {
            return this.emailTextBox.Text;
        }

        public void SetHeaderIcon(System.Drawing.Icon icon)
        {
            this.Icon = icon;
        }

        public void ShowView()
        {
            // Modal: returns only once the form has closed, for example through CloseView.
            this.ShowDialog();
        }

        public void CloseView()
        {
            // CommonView lets a modal form close, which ends ShowDialog and keeps the instance.
            this.Close();
        }

        /// <summary>
        /// Leaves only the thank-you text and an "OK" button; the presenter then treats Send as
        /// close.
        /// </summary>
        public void SuccessSend(string message)
        {
            // Every label and box is hidden, but not the button, so its next click still raises
            // Send.
            foreach (Control control in new Control[] { this.subjectLabel, this.subjectTextBox, this.nameLabel, this.nameTextBox, this.emailLabel, this.emailTextBox, this.detailsLabel, this.detailsTextBox })
            {
                control.Visible = false;
            }
            this.messageLabel.Text = message;
            this.messageLabel.Visible = true;
            // StopSendingState puts back whatever caption was saved before sending, so calling it
            // after this line turns "OK" back into that caption.
            this.sendButton.Text = "OK";
        }

        public void ShowFailureSend(string headerText, string textBeforeLink, string onlineLink, string textAfterLink, string formCaption)
        {
            MessageBox2.ShowMessageWithLink(headerText, textBeforeLink, onlineLink, textAfterLink, formCaption);
        }

        public void ShowValidationError(string headerText, string validationMessage, string validationCaption)
        {
            MessageBox2.ShowMessage(headerText, validationMessage, validationCaption);
        }

        /// <summary>
        /// Paired with StopSendingState around one send; the caption is saved so it can be put
        /// back.
        /// </summary>
        public void StartSendingState()
        {
            this.SetFieldsReadOnly(true);
            this.sendButton.Enabled = false;
            // Saved before the caption changes, so it is the pre-sending text: "Send", or "OK"
            // after SuccessSend.
            this.sendButtonText = this.sendButton.Text;
            this.sendButton.Text = "Sending...";
        }

        public void StopSendingState()
        {
            this.SetFieldsReadOnly(false);
            this.sendButton.Enabled = true;
            this.sendButton.Text = this.sendButtonText;
        }

        /// <summary>
        /// Only the four text boxes are changed; the callers enable or disable the button
        /// themselves.
        /// </summary>
        private void SetFieldsReadOnly(bool readOnly)
        {
            this.subjectTextBox.ReadOnly = readOnly;
            this.nameTextBox.ReadOnly = readOnly;
            this.emailTextBox.ReadOnly = readOnly;
            this.detailsTextBox.ReadOnly = readOnly;
        }
    }
}
