/*
 * Stores a fixed set of named settings in the settings file through the GetProp and SetProp
 * methods of ConfigProviderBase. Each setting is the text of one element under the XML root. Each
 * typed property converts between its value and that text, and each _IsSet method reports whether
 * the element holds non-empty text; a getter throws InvalidOperationException when it does not.
 * Instance gives one shared object, created on first use under the shared lock. Creating it runs
 * Initialize, which writes a file holding only an empty root when no file exists yet. Nothing is
 * cached: every read reloads the file and every write saves it, so a value set by one call is seen
 * by the next.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Security.Cryptography;
using Utils;

namespace Container.Services.Config.Obsolete
{
    /// <summary>
    /// The false flag makes any use of the class a compiler warning rather than an error.
    /// </summary>
    [Obsolete("The class is obsolete, please use ConfigBase based classes", false)]
    public class ConfigProvider : ConfigProviderBase
    {
        /// <summary>
        /// Backing field for Instance. Because it is public, other code can read it as null before
        /// Instance is first used, or replace it.
        /// </summary>
        public static ConfigProvider instance = null;

        /// <summary>
        /// Returns false when the element is missing, empty, or appears more than once anywhere in
        /// the document, because GetProp returns an empty string in all three cases. Callers check
        /// this first, since the getter throws otherwise.
        /// </summary>
        public bool NextBackupAt_IsSet()
        {
            return !string.IsNullOrEmpty(GetProp("NextBackupAt"));
        }

        public DateTime NextBackupAt
        {
            get
            {
                // Written in the round-trip form, which DateTime.Parse reads under every
                // culture; Parse still reads a value written in the current culture.
                if (NextBackupAt_IsSet())
                {
                    return DateTime.Parse(GetProp("NextBackupAt"));
                }
                else
                {
                    throw new InvalidOperationException("NextBackupAt is not set.");
                }
            }
            set
            {
                // The "o" format appends Z to a UTC value and an offset to a local one. Because
                // Parse in the getter runs without RoundtripKind, both come back converted to
                // local time with Kind Local; an Unspecified value has no suffix and comes back
                // Unspecified.
                SetProp("NextBackupAt", value.ToString("o", CultureInfo.InvariantCulture));
            }
        }

        public bool LastBackupAt_IsSet()
        {
            return !string.IsNullOrEmpty(GetProp("LastBackupAt"));
        }

        public DateTime LastBackupAt
        {
            get
            {
                // Same round trip as NextBackupAt; a malformed value throws FormatException from
                // Parse, not InvalidOperationException.
                if (LastBackupAt_IsSet())
                {
                    return DateTime.Parse(GetProp("LastBackupAt"));
                }
                else
                {
                    throw new InvalidOperationException("LastBackupAt is not set.");
                }
            }
            set
            {
                // Written in the same invariant "o" form as NextBackupAt.
                SetProp("LastBackupAt", value.ToString("o", CultureInfo.InvariantCulture));
            }
        }

        public bool SystemProp_IsSet()
        {
            return !string.IsNullOrEmpty(GetProp("SystemProp"));
        }

        public string SystemProp
        {
            get
            {
                // The getter loads the file twice: once inside SystemProp_IsSet and once more to
                // fetch the value.
                if (SystemProp_IsSet())
                {
                    return GetProp("SystemProp");
                }
                else
                {
                    throw new InvalidOperationException("SystemProp is not set.");
                }
            }
            set
            {
                // Setting an empty string keeps the element but leaves it empty, after which
                // SystemProp_IsSet reports false and the getter throws.
                SetProp("SystemProp", value);
            }
        }

        public bool BackedBytesOnTheLastRun_IsSet()
        {
            return !string.IsNullOrEmpty(GetProp("BackedBytesOnTheLastRun"));
        }

        public long BackedBytesOnTheLastRun
        {
            get
            {
                if (BackedBytesOnTheLastRun_IsSet())
                {
                    // Throws FormatException on text that is not an integer, and OverflowException
                    // on text outside the range of long.
                    return long.Parse(GetProp("BackedBytesOnTheLastRun"));
                }
                else
                {
                    throw new InvalidOperationException("BackedBytesOnTheLastRun is not set.");
                }
            }
            set
            {
                // Stored as plain digits, so 1048576 becomes "1048576", which long.Parse in the
                // getter reads back.
                SetProp("BackedBytesOnTheLastRun", value.ToString());
            }
        }

        public bool LastVersionCheckTime_IsSet()
        {
            return !string.IsNullOrEmpty(GetProp("LastVersionCheckTime"));
        }

        public DateTime LastVersionCheckTime
        {
            get
            {
                if (LastVersionCheckTime_IsSet())
                {
                    // Reads the invariant "o" text written by the setter below; its Kind follows
                    // the same rules as NextBackupAt.
                    return DateTime.Parse(GetProp("LastVersionCheckTime"));
                }
                else
                {
                    throw new InvalidOperationException("LastVersionCheckTime is not set.");
                }
            }
            set
            {
                SetProp("LastVersionCheckTime", value.ToString("o", CultureInfo.InvariantCulture));
            }
        }

        public bool MinimizeNotificationShown_IsSet()
        {
            return !string.IsNullOrEmpty(GetProp("MinimizeNotificationShown"));
        }

        public bool MinimizeNotificationShown
        {
            get
            {
                if (MinimizeNotificationShown_IsSet())
                {
                    // bool.Parse accepts "True" or "False" in any letter case, with surrounding
                    // white space. Any other text throws FormatException.
                    return bool.Parse(GetProp("MinimizeNotificationShown"));
                }
                else
                {
                    throw new InvalidOperationException("MinimizeNotificationShown is not set.");
                }
            }
            set
            {
                // bool.ToString writes "True" or "False", which the getter reads back.
                SetProp("MinimizeNotificationShown", value.ToString());
            }
        }

        public bool CloseNotificationShown_IsSet()
        {
            return !string.IsNullOrEmpty(GetProp("CloseNotificationShown"));
        }

        public bool CloseNotificationShown
        {
            get
            {
                if (CloseNotificationShown_IsSet())
                {
                    // Stored as "True" or "False", the same way as MinimizeNotificationShown.
                    return bool.Parse(GetProp("CloseNotificationShown"));
                }
                else
                {
                    throw new InvalidOperationException("CloseNotificationShown is not set.");
                }
            }
            set
            {
                SetProp("CloseNotificationShown", value.ToString());
            }
        }

        public bool InstallId_IsSet()
        {
            return !string.IsNullOrEmpty(GetProp("InstallId"));
        }

        public string InstallId
        {
            get
            {
                if (InstallId_IsSet())
                {
                    // Strings are stored verbatim as element text; XElement escapes XML characters
                    // on save and restores them on load.
                    return GetProp("InstallId");
                }
                else
                {
                    throw new InvalidOperationException("InstallId is not set.");
                }
            }
            set
            {
                SetProp("InstallId", value);
            }
        }

        public bool VersionCheckPeriod_IsSet()
        {
            return !string.IsNullOrEmpty(GetProp("VersionCheckPeriod"));
        }

        public TimeSpan VersionCheckPeriod
        {
            get
            {
                if (VersionCheckPeriod_IsSet())
                {
                    // Reads the constant format written by the setter, for example "1.02:00:00"
                    // for one day and two hours.
                    return TimeSpan.Parse(GetProp("VersionCheckPeriod"));
                }
                else
                {
                    throw new InvalidOperationException("VersionCheckPeriod is not set.");
                }
            }
            set
            {
                // TimeSpan.ToString() writes the constant format [-][d.]hh:mm:ss[.fffffff]; for
                // example, 90 minutes is stored as "01:30:00".
                SetProp("VersionCheckPeriod", value.ToString());
            }
        }
    
        public bool BackupPeriod_IsSet()
        {
            return !string.IsNullOrEmpty(GetProp("BackupPeriod"));
        }

        public TimeSpan BackupPeriod
        {
            get
            {
                if (BackupPeriod_IsSet())
                {
                    // Same text format as VersionCheckPeriod: a period of one day is stored and
                    // read back as "1.00:00:00".
                    return TimeSpan.Parse(GetProp("BackupPeriod"));
                }
                else
                {
                    throw new InvalidOperationException("BackupPeriod is not set.");
                }
            }
            set
            {
                SetProp("BackupPeriod", value.ToString());
            }
        }

        public bool BackupDestination_IsSet()
        {
            return !string.IsNullOrEmpty(GetProp("BackupDestination"));
        }

        public string BackupDestination
        {
            get
            {
                if (BackupDestination_IsSet())
                {
                    // Returned as stored; the destination text is not checked here.
                    return GetProp("BackupDestination");
                }
                else
                {
                    throw new InvalidOperationException("BackupDestination is not set.");
                }
            }
            set
            {
                SetProp("BackupDestination", value);
            }
        }

        public bool CheckForNewVersion_IsSet()
        {
            return !string.IsNullOrEmpty(GetProp("CheckForNewVersion"));
        }

        public bool CheckForNewVersion
        {
            get
            {
                if (CheckForNewVersion_IsSet())
                {
                    // CheckForNewVersion is not among the ConfigProps fields, so only this setter
                    // ever adds its element.
                    return bool.Parse(GetProp("CheckForNewVersion"));
                }
                else
                {
                    throw new InvalidOperationException("CheckForNewVersion is not set.");
                }
            }
            set
            {
                SetProp("CheckForNewVersion", value.ToString());
            }
        }

        /// <summary>
        /// Double-checked creation under the static syncRoot. Construction runs Initialize, which
        /// takes syncRoot again on the same thread. Monitor locks are re-entrant, so this does not
        /// deadlock.
        /// </summary>
        public static ConfigProvider Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new ConfigProvider();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Text values for the elements PopulateConfig writes; any property left null or empty
        /// produces no element.
        /// </summary>
        private class ConfigProps
        {
            public string BackupDestination { get; set; }
            public string BackupPeriod { get; set; }
            public string NextBackupAt { get; set; }
            public string BackupError { get; set; }
            public string LastVersionCheckTime { get; set; }
            public string LastBackupAt { get; set; }
            public string VersionCheckPeriod { get; set; }
            public string MinimizeNotificationShown { get; set; }
            public string CloseNotificationShown { get; set; }
            public string SystemProp { get; set; }
            public string InstallId { get; set; }
        }

        /// <summary>
        /// Called by the base constructor, and again by the base loaders after they delete a file
        /// that failed to load or lacked the root. It writes only when no file exists, so an
        /// existing file is left as it is. Exceptions are logged and swallowed; if the file is
        /// still missing afterwards, the caller's next XDocument.Load throws.
        /// </summary>
        public override void Initialize()
        {
            try
            {
                // prevent access to settings from other threads while we are moving the settings
                lock (syncRoot)
                {
                    // SettingsFileName is relative, so this path is resolved against the process's
                    // current directory.
                    if (!System.IO.File.Exists(SettingsFileName))
                    {
                        Logger.Trace("ConfigProvider.MoveSettingsIfNecessary: no previous config. Taking default settings.");
                        // Every property of a fresh ConfigProps is null. PopulateConfig therefore
                        // writes a file holding only an empty configuration root, and every _IsSet
                        // method then returns false.
                        ConfigProps configProps = new ConfigProps();
                        Logger.Trace("ConfigProvider.MoveSettingsIfNecessary: configProps: {0}", ObjectDumper.WriteToString(configProps));
                        PopulateConfig(configProps);

                        // PrintConfigToLog takes syncRoot again on this thread, which the
                        // re-entrant lock allows, and reloads the file just written.
                        PrintConfigToLog();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Rebuilds the whole file from configProps, replacing anything already on disk. Elements
        /// are written in a fixed order, and only for values that are non-empty.
        /// </summary>
        private void PopulateConfig(ConfigProps configProps)
        {
            var doc = new XDocument();

            XElement rootElement = new XElement(RootElementName);
            doc.Add(rootElement);

            if (!string.IsNullOrEmpty(configProps.BackupDestination))
            {
                rootElement.Add(new XElement("BackupDestination", configProps.BackupDestination));
            }
            if (!string.IsNullOrEmpty(configProps.BackupPeriod))
            {
                rootElement.Add(new XElement("BackupPeriod", configProps.BackupPeriod));
            }
            if (!string.IsNullOrEmpty(configProps.NextBackupAt))
            {
                rootElement.Add(new XElement("NextBackupAt", configProps.NextBackupAt));
            }
            if (!string.IsNullOrEmpty(configProps.BackupError))
            {
                rootElement.Add(new XElement("BackupError", configProps.BackupError));
            }
            if (!string.IsNullOrEmpty(configProps.LastVersionCheckTime))
            {
                rootElement.Add(new XElement("LastVersionCheckTime", configProps.LastVersionCheckTime));
            }
            if (!string.IsNullOrEmpty(configProps.LastBackupAt))
            {
                rootElement.Add(new XElement("LastBackupAt", configProps.LastBackupAt));
            }
            if (!string.IsNullOrEmpty(configProps.VersionCheckPeriod))
            {
                rootElement.Add(new XElement("VersionCheckPeriod", configProps.VersionCheckPeriod));
            }
            if (!string.IsNullOrEmpty(configProps.MinimizeNotificationShown))
            {
                rootElement.Add(new XElement("MinimizeNotificationShown", configProps.MinimizeNotificationShown));
            }
            if (!string.IsNullOrEmpty(configProps.CloseNotificationShown))
            {
                rootElement.Add(new XElement("CloseNotificationShown", configProps.CloseNotificationShown));
            }
            if (!string.IsNullOrEmpty(configProps.SystemProp))
            {
                rootElement.Add(new XElement("SystemProp", configProps.SystemProp));
            }
            if (!string.IsNullOrEmpty(configProps.InstallId))
            {
                rootElement.Add(new XElement("InstallId", configProps.InstallId));
            }
            
            // The file is written with no XML declaration and with indentation. XmlWriter.Create
            // on a path creates or truncates the file, and disposing the writer flushes it before
            // the caller releases the lock.
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;
            settings.Indent = true;
            using (XmlWriter xmlWriter = XmlWriter.Create(SettingsFileName, settings))
            {
                doc.WriteTo(xmlWriter);
            }
        }

        /// <summary>
        /// Searches depth-first for the file with the latest last-write time. It looks in every
        /// subdirectory at any depth, but not at files directly in the starting directory. The
        /// result builds up in newestFileName, and a file replaces it only when strictly newer, so
        /// ties keep the earlier one. Example: with subfolders A holding a1 written at t1 and B
        /// holding b1 written at t2 later than t1, the result is b1.
        /// </summary>
        private void FindNewestFile(string directory, ref string newestFileName)
        {
            foreach (string subDir in Directory.GetDirectories(directory))
            {
                foreach (string file in Directory.GetFiles(subDir))
                {
                    Logger.Trace("ConfigProvider.FindNewestFile: path: {0}; last write time: {1}", file, File.GetLastWriteTime(file));
                    // The first file seen seeds an empty accumulator; comparing that file with
                    // itself just below is then false.
                    if (string.IsNullOrEmpty(newestFileName))
                    {
                        newestFileName = file;
                    }

                    if (File.GetLastWriteTime(file) > File.GetLastWriteTime(newestFileName))
                    {
                        newestFileName = file;
                    }
                }
                // Recurses only after this subdirectory's own files have been checked.
                FindNewestFile(subDir, ref newestFileName);
            }
        }
    }
}
