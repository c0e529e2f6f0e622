/*
 * Status page contract. StatusPresenter pushes the status, times and byte sizes as ready-made
 * text. The view raises RunNowRequired when the user asks for a backup now, and SetButtonEnabled
 * controls whether that request can be made.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Utils;

namespace Container.StatusControl
{
    interface IStatusView
    {
        void SetSystemStatusText(SystemStatusText systemStatus);
        void SetCompletedSizeTotal(string sizeText);
        void SetNextBackupText(string nextBackupText);
        void SetLastBackupText(string lastBackupText);

        void SetBackedOnTheLastRunSize(string sizeText);

        void SetFreeOnDiskSize(string sizeText);

        event Action RunNowRequired;

        void SetButtonEnabled(bool enabled);
    }
}
