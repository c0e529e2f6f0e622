/*
 * Decides whether processing may run by tracking a license type and an install time, stored
 * encrypted in the configuration's SystemProp, and by computing when that license expires.
 * StartChecking launches a background thread that runs CheckLicense at once and then every four
 * hours. A missing record is replaced with a trial starting now, an expired one raises
 * ProcessingDisallowed on every check, and a valid one raises ProcessingAllowed only when the
 * state moves from Unknown or Invalid. SetNewLicenseKey replaces the record when a key matches,
 * restarting the period from the current time, and StopChecking signals the loop and waits for it
 * to end.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Utils;

namespace Container
{
    public class LicenseController
    {
        public enum LicenseType
        {
            Trial,
            Personal,
            EDU,
            SharewareOnSale
        }

        /// <summary>
        /// Accepted keys for each paid type; SetNewLicenseKey compares them with the entered key
        /// without regard to case.
        /// </summary>
        List<string> personalLicenseKeyList = new List<string>(){
            "<personal-license-key>"
        };

        List<string> eduLicenseKeyList = new List<string>()
        {
            "<edu-license-key>"
        };

        List<string> sharewareOnSaleLicenseKeyList = new List<string>(){
            "<shareware-on-sale-license-key>"
        };

        string trialLicenseKey = "<trial-license-key>";
        /// <summary>
        /// GetLicenseInfo splits the stored record on this token, so it must stay the same value
        /// that SetLicenseInfo wrote with.
        /// </summary>
        string delimiter = "94gUyrt";
        int licenseCheckingTimeoutMinutes = 60 * 4;

        /// <summary>
        /// The trial length is in minutes: 30 * 24 * 60 = 43200, which is 30 days. The other
        /// periods are in days, the last one 36500.
        /// </summary>
        public static int TrialPeriodMinutes = 30 * 24 * 60;
        public static int PersonalPeriodDays = 365;
        public static int EduPeriodDays = 365;
        public static int SharewareOnSalePeriodDays = 100 * 365;
        static string passPhrase = "<pass-phrase>";
        /// <summary>
        /// Static, so the stop signal is shared by every LicenseController instance; StopChecking
        /// sets it, waits, and then clears it so that checking can be started again.
        /// </summary>
        static bool StopLicenseCheckingThread = false;
        /// <summary>
        /// Static lock that serializes every read and write of the stored record across instances
        /// and threads.
        /// </summary>
        static object propertyLicenseInfoLocker = new object();
        enum LicenseState
        {
            Unknown,
            Invalid,
            Valid
        }
        /// <summary>
        /// Stays Unknown until the first check or key, so CheckLicense can raise ProcessingAllowed
        /// only on a change into Valid.
        /// </summary>
        LicenseState licenseState = LicenseState.Unknown;

        SystemInfo sysInfo = null;
        public LicenseController(SystemInfo sysInfo)
        {
            this.sysInfo = sysInfo;
        }

        public event EventHandler<LicenseEventArgs> ProcessingAllowed;
        public event EventHandler<LicenseEventArgs> ProcessingDisallowed;
        Thread licenseCheckingThread = null;

        public void StartChecking()
        {
            Logger.Trace("LC.StartChecking begin");
            // Each call creates a new thread and replaces the stored reference; the thread is a
            // background thread, so it does not keep the process alive at exit.
            this.licenseCheckingThread = new Thread(new ThreadStart(() =>
            {
                CheckLicenseThreadRun(this);
            }));
            this.licenseCheckingThread.IsBackground = true;
            this.licenseCheckingThread.Start();
            Logger.Trace("LC.StartChecking end");
        }

        public void StopChecking()
        {
            Logger.Trace("LC.StopChecking begin");
            if (licenseCheckingThread != null)
            {
                // When idle, the loop sees the flag within about a second, but Join also waits for
                // any check already in progress to finish.
                StopLicenseCheckingThread = true;
                Logger.Trace("LC.StopChecking before join");
                licenseCheckingThread.Join();
                StopLicenseCheckingThread = false;
            }
            Logger.Trace("LC.StopChecking end");
        }

        public bool SetNewLicenseKey(string decryptedKey)
        {
            bool keyLicenseModuleMatchFound = false;
            Logger.Trace("LC.SNLC begin");

            LicenseInfo licenseInfo = null;

            // Keys are compared through ToLower on both sides. The trial key is tried first;
            // otherwise all three lists are scanned in turn, so a key that appears in several
            // lists gets the type of the last list that matches.
            if (decryptedKey.ToLower() == trialLicenseKey.ToLower())
            {
                licenseInfo = new LicenseInfo(LicenseType.Trial, DateTime.Now);
                keyLicenseModuleMatchFound = true;
            }
            else
            {
                foreach (string pl in personalLicenseKeyList)
                {
                    if (pl.ToLower() == decryptedKey.ToLower())
                    {
                        licenseInfo = new LicenseInfo(LicenseType.Personal, DateTime.Now);
                        keyLicenseModuleMatchFound = true;
                        break;
                    }
                }

                foreach (string el in eduLicenseKeyList)
                {
                    if (el.ToLower() == decryptedKey.ToLower())
                    {
                        licenseInfo = new LicenseInfo(LicenseType.EDU, DateTime.Now);
                        keyLicenseModuleMatchFound = true;
                        break;
                    }
                }

                foreach (string el in sharewareOnSaleLicenseKeyList)
                {
                    if (el.ToLower() == decryptedKey.ToLower())
                    {
                        // A shareware key counts only while VerifyInstallationDate passes; after
                        // the cutoff the loop breaks without a match, and the method returns false
                        // unless an earlier list matched.
                        if (VerifyInstallationDate())
                        {
                            licenseInfo = new LicenseInfo(LicenseType.SharewareOnSale, DateTime.Now);
                            keyLicenseModuleMatchFound = true;
                        }
                        break;
                    }
                }

            }
            // A match stores DateTime.Now as the install time, so the period restarts when the key
            // is entered. Setting Valid before raising the event keeps the next background check
            // from raising ProcessingAllowed again.
            if (keyLicenseModuleMatchFound)
            {
                SetLicenseInfo(licenseInfo);
                licenseState = LicenseState.Valid;
                RaiseProcessingAllowed(new LicenseEventArgs()
                {
                    LicenseInfo = licenseInfo
                });
            }

            Logger.Trace("LC.SNLC end");
            return keyLicenseModuleMatchFound;
        }

        bool VerifyInstallationDate()
        {
            bool verified = true;
            // Compares the current local time with a fixed cutoff parsed in the invariant culture;
            // any moment after the cutoff makes verification fail.
            DateTime limitDate = DateTime.ParseExact("2017-04-01", "yyyy-MM-dd", CultureInfo.InvariantCulture);
            if (DateTime.Now > limitDate)
            {
                verified = false;
            }

            Logger.Trace("VerifyInstallationDate: {0}", verified);
            return verified;
        }

        public LicenseInfo GetLicenseInfo()
        {
            LicenseInfo licenseInfo = null;

            lock (propertyLicenseInfoLocker)
            {
                // A null or empty SystemProp means there is no record yet, so the method returns
                // null and CheckLicense then starts a new trial.
                if (!string.IsNullOrEmpty(this.sysInfo.Config.SystemProp))
                {
                    string encryptedLicenseInfo = this.sysInfo.Config.SystemProp;
                    string licenseInfoStr = StringCipher.Decrypt(encryptedLicenseInfo, passPhrase);
                    // The record holds the type name, the separator token and the install time;
                    // Enum.Parse and DateTime.Parse undo the Format call in SetLicenseInfo, and
                    // the date uses the current culture on both sides.
                    string[] licenseInfoStrElems = licenseInfoStr.Split(new string[] { this.delimiter }, StringSplitOptions.RemoveEmptyEntries);

                    LicenseType licenseType = (LicenseType)Enum.Parse(typeof(LicenseType), licenseInfoStrElems[0]);
                    DateTime installDateTime = DateTime.Parse(licenseInfoStrElems[1]);

                    licenseInfo = new LicenseInfo((LicenseType)Enum.Parse(typeof(LicenseType), licenseInfoStrElems[0]), installDateTime);
                }
            }
            return (licenseInfo);
        }

        void SetLicenseInfo(LicenseInfo licenseInfo)
        {
            lock (propertyLicenseInfoLocker)
            {
                // The install time is written as DateTime's default current-culture text, which
                // drops fractional seconds, and the whole string is then encrypted into
                // SystemProp.
                string licenseInfoStr = string.Format("{0}{1}{2}", licenseInfo.LicenseType.ToString(), this.delimiter, licenseInfo.InstallDateTime);
                string encryptedLicenseInfo = StringCipher.Encrypt(licenseInfoStr, passPhrase);
                this.sysInfo.Config.SystemProp = encryptedLicenseInfo;
                Logger.Trace("LC.SLI installed {0}:{1}", licenseInfo.LoggableName, licenseInfo.InstallDateTime);
            }
        }

        static void CheckLicenseThreadRun(LicenseController licenseController)
        {
            Logger.Trace("LC.CLThreadRun thread begin");
            // Starting one second in the past makes the first pass check immediately; after that
            // the loop sleeps one second per idle pass.
            DateTime checkingTime = DateTime.Now - TimeSpan.FromSeconds(1.0d);
            while (!StopLicenseCheckingThread)
            {
                try
                {
                    if (checkingTime < DateTime.Now)
                    {
                        Logger.Trace("LC.CLThreadRun checking begin");
                        licenseController.CheckLicense();
                        // The next check is scheduled only after a check completes; if
                        // CheckLicense throws, the catch logs the error and the next pass checks
                        // again at once.
                        checkingTime = DateTime.Now + TimeSpan.FromMinutes(licenseController.licenseCheckingTimeoutMinutes);
                        Logger.Trace("LC.CLThreadRun checking end");
                    }
                    else
                    {
                        Thread.Sleep(1000);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("LC.CLThreadRun exception: {0}", ex.Message);
                    Logger.Error("LC.CLThreadRun {0}", ex.StackTrace);
                }
            }

            Logger.Trace("LC.CLThreadRun thread end");
        }

        void CheckLicense()
        {
            Logger.Trace("LC.CL begin");

            LicenseInfo licenseInfo = GetLicenseInfo();
            DateTime curDateTime = DateTime.Now;
            // With no record, a trial starting now is stored, so the first check on a fresh
            // configuration starts the 30-day trial.
            if (licenseInfo == null)
            {
                licenseInfo = new LicenseInfo(LicenseType.Trial, DateTime.Now);
                Logger.Trace("LC.CL: No system prop; setting n: {0} idt: {1}", licenseInfo.LoggableName, licenseInfo.InstallDateTime);
                SetLicenseInfo(licenseInfo);
            }
            else
            {
                Logger.Trace("LC.CL: System prop n: {0} idt: {1}", licenseInfo.LoggableName, licenseInfo.InstallDateTime);

            }
            DateTime expirationDateTime = GetExpirationDateTime(licenseInfo);
            Logger.Trace("LC.CL: System prop {0}", expirationDateTime);

            // An expired record sets Invalid and raises ProcessingDisallowed on every check, every
            // four hours, for as long as it stays expired.
            if (expirationDateTime < DateTime.Now)
            {
                Logger.Trace("LC.CL: Mod prop rejected.");
                licenseState = LicenseState.Invalid;
                RaiseProcessingDisallowed(licenseInfo);
            }
            else
            {
                // ProcessingAllowed fires only on a change into Valid; a later valid check while
                // the state is already Valid only writes a log entry.
                if ((licenseState == LicenseState.Unknown) || (licenseState == LicenseState.Invalid))
                {
                    licenseState = LicenseState.Valid;
                    RaiseProcessingAllowed(new LicenseEventArgs() { LicenseInfo = licenseInfo });
                }
                else
                {
                    Logger.Trace("LC.CheckLicense do not raise ProcessingAllowed since it has been already called");
                }
            }

            Logger.Trace("LC.CheckLicense end");
        }

        void RaiseProcessingDisallowed(LicenseInfo licenseInfo)
        {
            Logger.Trace("LC.RaiseProcessingDisallowed");
            // Copying the event into a local before the null check means a handler removed on
            // another thread cannot cause a call through null. Handlers run on the calling thread,
            // which is the checking thread when CheckLicense is the caller.
            var handler = ProcessingDisallowed;
            if (handler != null)
            {
                LicenseEventArgs leArgs = new LicenseEventArgs();
                leArgs.LicenseInfo = licenseInfo;
                handler(this, leArgs);
            }
        }

        void RaiseProcessingAllowed(LicenseEventArgs e)
        {
            Logger.Trace("LC.RaiseProcessingAllowed");
            var handler = ProcessingAllowed;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Uses the same rules as LicenseInfo.ExpireDateTime: a trial installed at time T expires
        /// at T + 43200 minutes, Personal and EDU at T + 365 days, and SharewareOnSale at T + 36500
        /// days.
        /// </summary>
        DateTime GetExpirationDateTime(LicenseInfo licenseInfo)
        {
            if (licenseInfo.LicenseType == LicenseType.Trial)
            {
                return (licenseInfo.InstallDateTime + TimeSpan.FromMinutes(TrialPeriodMinutes));
            }
            else if (licenseInfo.LicenseType == LicenseType.Personal)
            {
                return (licenseInfo.InstallDateTime + TimeSpan.FromDays(PersonalPeriodDays));
            }
            else if (licenseInfo.LicenseType == LicenseType.EDU)
            {
                return (licenseInfo.InstallDateTime + TimeSpan.FromDays(EduPeriodDays));
            }
            else if (licenseInfo.LicenseType == LicenseType.SharewareOnSale)
            {
                return (licenseInfo.InstallDateTime + TimeSpan.FromDays(SharewareOnSalePeriodDays));
            }
            else
            {
                throw new InvalidOperationException();
            }
        }
    }
}
