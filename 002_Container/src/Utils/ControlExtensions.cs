using System;
using System.Windows.Forms;

namespace Utils
{
    /// <summary>
    /// Helpers for views that are told of changes from background threads.
    /// </summary>
    public static class ControlExtensions
    {
        /// <summary>
        /// Runs the action at once on the control's UI thread, or posts it there from any other thread.
        /// </summary>
        public static void RunOnUiThread(this Control control, Action action)
        {
            if (control.InvokeRequired)
            {
                control.BeginInvoke(action);
            }
            else
            {
                action();
            }
        }
    }
}
