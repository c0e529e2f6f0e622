using System;
using System.IO;
using System.Reflection;

namespace Utils
{
    /// <summary>
    /// Appends timestamped lines to a daily file in the log folder; safe from several threads and
    /// never throws to its callers.
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Held while a line is written, so the folder can be zipped without a half-written file.
        /// </summary>
        public static readonly object LockObject = new object();

        public static void Trace(string format, params object[] args)
        {
            Write("TRACE", format, args);
        }

        public static void Warn(string format, params object[] args)
        {
            Write("WARN", format, args);
        }

        public static void Error(string format, params object[] args)
        {
            Write("ERROR", format, args);
        }

        /// <summary>
        /// The Logs folder under the user's local application data, in a folder named after the entry
        /// assembly.
        /// </summary>
        public static string GetFullLogDirectoryName()
        {
            Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                assembly.GetName().Name,
                "Logs");
        }

        /// <summary>
        /// A text whose placeholders don't fit its arguments is written as it is, followed by them.
        /// </summary>
        private static void Write(string level, string format, object[] args)
        {
            string text = format;
            if (args != null && args.Length > 0)
            {
                try
                {
                    text = string.Format(format, args);
                }
                catch (FormatException)
                {
                    text = format + " " + string.Join(" ", args);
                }
            }

            try
            {
                lock (LockObject)
                {
                    string directory = GetFullLogDirectoryName();
                    Directory.CreateDirectory(directory);
                    File.AppendAllText(
                        Path.Combine(directory, DateTime.Now.ToString("yyyy-MM-dd") + ".log"),
                        string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}", DateTime.Now, level, text, Environment.NewLine));
                }
            }
            catch (Exception)
            {
                // A log that cannot be written must not stop the work it describes.
            }
        }
    }
}
