/*
 * Contract for the support-ticket dialog, which CreateSupportTicketView implements. Send reports
 * the button press, and the four getters return the entered fields. The remaining members show and
 * close the dialog and switch it between its sending, success and failure states.
 */
using System;
using Utils;

namespace Container.HelpControl.SupportTicket
{
    public interface ICreateSupportTicketView : IDisposable
    {
        event Action Send;

        string GetSubject();
        string GetDetails();
        string GetName();
        string GetEmail();

        void SetHeaderIcon(System.Drawing.Icon icon);
        void ShowView();
        void CloseView();
        void SuccessSend(string message);
        void ShowFailureSend(string headerText, string textBeforeLink, string onlineLink, string textAfterLink, string formCaption);
        void ShowValidationError(string headerText, string validationMessage, string validationCaption);
        void StartSendingState();
        void StopSendingState();
    }
}
