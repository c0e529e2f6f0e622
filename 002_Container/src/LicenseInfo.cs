/*
 * Pairs a license type with its install time and derives from the type an expiration time and a
 * one-letter log label. The period lengths are read from LicenseController's public static fields
 * on every access, so changing those fields or the settable LicenseType changes ExpireDateTime at
 * once.
 */
using System;

namespace Container
{
    public class LicenseInfo
    {
        public LicenseInfo(LicenseController.LicenseType type, DateTime installDateTime)
        {
            this.LicenseType = type;
            this.InstallDateTime = installDateTime;
        }
        public LicenseController.LicenseType LicenseType { get; set; }
        public DateTime InstallDateTime { get; set; }

        /// <summary>
        /// Example: a Trial installed at time T expires at T + 43200 minutes, 30 days later;
        /// Personal and EDU add 365 days and SharewareOnSale adds 36500. A type value outside the
        /// four named members, such as a cast integer, throws.
        /// </summary>
        public DateTime ExpireDateTime
        {
            get
            {
                if (LicenseType == LicenseController.LicenseType.Trial)
                {
                    return (InstallDateTime + TimeSpan.FromMinutes(LicenseController.TrialPeriodMinutes));
                }
                else if (LicenseType == LicenseController.LicenseType.Personal)
                {
                    return (InstallDateTime + TimeSpan.FromDays(LicenseController.PersonalPeriodDays));
                }
                else if (LicenseType == LicenseController.LicenseType.EDU)
                {
                    return (InstallDateTime + TimeSpan.FromDays(LicenseController.EduPeriodDays));
                }
                else if (LicenseType == LicenseController.LicenseType.SharewareOnSale)
                {
                    return (InstallDateTime + TimeSpan.FromDays(LicenseController.SharewareOnSalePeriodDays));
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }
        }

        /// <summary>
        /// Single letters keep full type names out of trace logs; a value outside the four members
        /// throws here as well.
        /// </summary>
        public string LoggableName
        {
            get
            {
                if (LicenseType == LicenseController.LicenseType.Trial)
                {
                    return "t";
                }
                else if (LicenseType == LicenseController.LicenseType.Personal)
                {
                    return "p";
                }
                else if (LicenseType == LicenseController.LicenseType.EDU)
                {
                    return "e";
                }
                else if (LicenseType == LicenseController.LicenseType.SharewareOnSale)
                {
                    return "s";
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }
        }
    }
}
