/*
 * Packs an install ID, a license type, a directory size limit, an application code and a
 * three-part version into a 36-character GUID-shaped string, and parses such a string back. The
 * static Generate builds the code from 28 data characters and the last 8 characters of a fresh
 * random GUID; the constructor decodes one code into fields exposed by read-only properties. Both
 * sides rely on fixed character positions, so a generated code parses only if the install ID is 3
 * characters and every value fits its digit width.
 */
using System;

namespace Container
{
    public class GuidEncoder
    {
        public enum GuidEncoderVersion
        {
            Zero = 0,
            One = 1
        }

        #region Generation code
        /// <summary>
        /// Example: install ID "abc", Personal, 1024 MB, appType 5 and version "2.1.37" give
        /// "0abc1000-0010-2405-0201-0037" followed by 8 random hex characters, so the hyphens land
        /// where a GUID string has them.
        /// </summary>
        public static string Generate(GuidEncoderVersion guidEncoderVersion, string installId, LicenseController.LicenseType licenseType, int directorySizeMegabytes, int appType, string version)
        {
            Guid guid = Guid.NewGuid();
            string result = guid.ToString();
            string hexStr = string.Empty;
            switch (guidEncoderVersion)
            {
                case GuidEncoderVersion.Zero:
                    hexStr += "0";
                    break;
                default:
                    throw new NotSupportedException();
            }
            hexStr += installId;
            switch (licenseType)
            {
                case LicenseController.LicenseType.Trial:
                    hexStr += "0";
                    break;
                case LicenseController.LicenseType.Personal:
                    hexStr += "1";
                    break;
                case LicenseController.LicenseType.EDU:
                    hexStr += "2";
                    break;
                case LicenseController.LicenseType.SharewareOnSale:
                    hexStr += "3";
                    break;
                default:
                    throw new InvalidOperationException(string.Format("Unknown license type: {0}", licenseType));
            }
            // The custom format yields 11 characters for values from 0 to 999999999, so 1024
            // becomes 000-0010-24; a larger value adds digits and shifts every later field.
            hexStr += string.Format("{0, 9:000-0000-00}", directorySizeMegabytes);
            hexStr += string.Format("{0, 2:00}", appType);
            // version needs at least three dot-separated numeric parts: fewer parts throw
            // IndexOutOfRangeException, non-numeric parts throw FormatException, and extra parts
            // are ignored. A major or minor above 99, or a build above 9999, widens its field and
            // shifts the layout.
            string[] versionElems = version.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            hexStr += "-";
            hexStr += string.Format("{0, 2:00}", int.Parse(versionElems[0]));
            hexStr += string.Format("{0, 2:00}", int.Parse(versionElems[1]));
            hexStr += "-";
            hexStr += string.Format("{0, 4:0000}", int.Parse(versionElems[2]));

            // Index 28 of a 36-character GUID string starts its last 8 hex digits, which add
            // randomness and are never decoded.
            hexStr += result.Substring(28);
            return hexStr;
        } 
        #endregion

        #region Processing
        /// <summary>
        /// Every successful construction overwrites all of these defaults and every other path
        /// throws, so callers never see them.
        /// </summary>
        string installId = string.Empty;
        LicenseController.LicenseType licenseType = LicenseController.LicenseType.Trial;
        int backupDirectoryMBs = 0;
        int appcode = -1;
        string version = "-1.-1.-1";
        GuidEncoderVersion guidEncoderVer = GuidEncoderVersion.Zero;
        
        /// <param name="code">code to parse</param>
        public GuidEncoder(string code)
        {
            // Length is the only shape check; a code of the right length whose first character is
            // not a digit throws FormatException from int.Parse.
            if (code.Length == 36)
            {
                int versionPart = int.Parse(code.Substring(0, 1));
                if (versionPart == 0)
                {
                    guidEncoderVer = GuidEncoderVersion.Zero;
                }
                else if (versionPart == 1)
                {
                    guidEncoderVer = GuidEncoderVersion.One;
                }
                else
                {
                    throw new NotSupportedException();
                }
                if (this.guidEncoderVer == GuidEncoderVersion.Zero)
                {
                    installId = code.Substring(1, 3);
                    char licenseTypeChar = code[4];
                    switch (licenseTypeChar)
                    {
                        case '0':
                            { licenseType = LicenseController.LicenseType.Trial; break; }
                        case '1':
                            { licenseType = LicenseController.LicenseType.Personal; break; }
                        case '2':
                            { licenseType = LicenseController.LicenseType.EDU; break; }
                        case '3':
                            { licenseType = LicenseController.LicenseType.SharewareOnSale; break; }
                        default:
                            throw new InvalidOperationException(string.Format("GuidEncoder: invalid license code: {0}", licenseTypeChar));
                    }
                    // Characters 5 to 15 hold the size field; removing its two hyphens leaves 9
                    // digits, so 000-0010-24 parses to 1024.
                    string dirLimitStr = code.Substring(5, 11).Replace("-", string.Empty);
                    backupDirectoryMBs = int.Parse(dirLimitStr);
                    string appcodeStr = code.Substring(16, 2);
                    appcode = int.Parse(appcodeStr);
                    // Character 18 is a separator. Characters 19 to 27 hold major, minor, a hyphen
                    // and build, so "0201-0037" becomes "02010037" and then version "2.1.37", with
                    // leading zeros dropped.
                    string versionStr = code.Substring(19, 9).Replace("-", string.Empty);
                    int ver1 = int.Parse(versionStr.Substring(0, 2));
                    int ver2 = int.Parse(versionStr.Substring(2, 2));
                    int ver3 = int.Parse(versionStr.Substring(4, 4));
                    version = string.Format("{0}.{1}.{2}", ver1, ver2, ver3);
                }
                else
                {
                    throw new NotSupportedException();
                }
            }
            else
            {
                throw new InvalidOperationException(string.Format("GuidEncoder: code is invalid: {0}", code)); 
            }
        }

        public GuidEncoderVersion GuidEncoderVer
        {
            get
            {
                return this.guidEncoderVer;
            }
        }

        public int AppCode
        {
            get
            {
                return appcode;
            }
        }

        public string Version
        {
            get
            {
                return version;
            }
        }

        public string InstallID
        {
            get
            {
                return installId;
            }
        }

        public LicenseController.LicenseType LicenseType
        {
            get
            {
                return licenseType;
            }
        }

        public int BackupDirectoryMBs
        {
            get
            {
                return backupDirectoryMBs;
            }
        } 
        #endregion
    }
}
