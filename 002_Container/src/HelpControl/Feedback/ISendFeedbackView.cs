/*
 * Operations a feedback dialog exposes. Send reports the user's request and GetDetails returns the
 * entered text. The other members set the captions and icon, show or close the window, switch a
 * sending state on and off, and report success, a validation error or a failure with a link.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Utils;

namespace Container.HelpControl.Feedback
{
    public interface ISendFeedbackView : IDisposable
    {
        event Action Send;

        string GetDetails();

        void ShowValidationError(string headerText, string validationMessage, string validationCaption);
        void SetFormHeaderText(string text);
        void SetFeedbackLabelText(string text);
        void ShowView();
        void CloseView();
        void SuccessSend(string message);
        void SetHeaderIcon(Icon icon);
        void ShowFailureSend(string headerText, string textBeforeLink, string onlineLink, string textAfterLink, string formCaption);
        void StartSendingState();
        void StopSendingState();
    }
}
