/*
 * Event arguments that pass the affected license type and install time to handlers.
 */
using System;

namespace Container
{
    public class LicenseEventArgs : EventArgs
    {
        public LicenseInfo LicenseInfo { get; set; }
    }
}
