using System;
using System.Windows.Forms;

namespace Utils
{
    /// <summary>
    /// Window helpers that work where user32 is missing too.
    /// </summary>
    public static class WinApi
    {
        /// <summary>
        /// Shows, restores and activates this process's window with that handle.
        /// </summary>
        public static void ShowToFront(IntPtr handle)
        {
            Form form = Control.FromHandle(handle) as Form;
            if (form != null)
            {
                form.Show();
                if (form.WindowState == FormWindowState.Minimized)
                {
                    form.WindowState = FormWindowState.Normal;
                }

                form.Activate();
            }
        }
    }
}
