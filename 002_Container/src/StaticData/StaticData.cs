using Container.Services.Config;
using System;
using System.IO;

namespace Container.StaticData
{
    /// <summary>
    /// Constants of the frame and the product's cloud-backup link; the product hands in its texts.
    /// </summary>
    public abstract class StaticData : IStaticData
    {
        private ITexts texts = null;

        public StaticData(ITexts texts)
        {
            this.texts = texts;
        }

        /// <summary>
        /// One of the five periods the settings tab offers.
        /// </summary>
        public TimeSpan DefaultBackupPeriod
        {
            get
            {
                return TimeSpan.FromDays(1);
            }
        }

        public TimeSpan DefaultVersionCheckPeriod
        {
            get
            {
                return TimeSpan.FromDays(1);
            }
        }

        public ITexts Texts
        {
            get
            {
                return this.texts;
            }
        }

        /// <summary>
        /// Makes a new empty folder under the temporary path on every call.
        /// </summary>
        public string PrepareTemporaryDirectory()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        public string DropboxApiKey
        {
            get
            {
                return "YOUR_DROPBOX_APP_KEY";
            }
        }

        /// <summary>
        /// Page opened by the "can't find your cloud provider" link.
        /// </summary>
        public string EnableCloudBackupLink
        {
            get
            {
                return "https://www.vendor.example/0802";
            }
        }
    }
}
