using Container.Services.Config;
using Container.Services.BackupEngine.BackupDestinations;
using System.Security.Cryptography;
using Container.Services.BackupEngine;
using Container.StaticData;
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Utils;

namespace Container.Services.FirstRunner
{
    /// <summary>
    /// Gives a new user an install id and a first local backup destination, so that the first
    /// backup has somewhere to go. Values a converted config already holds are kept.
    /// </summary>
    public class FirstRunner : IFirstRunner
    {
        private IConfigProps configProps = null;

        private IStaticData staticData = null;

        public FirstRunner(IConfigProps configProps, IStaticData staticData)
        {
            this.configProps = configProps;
            this.staticData = staticData;
        }

        public Task Run()
        {
            Logger.Trace("FirstRunner.Run begin");

            if (string.IsNullOrEmpty(this.configProps.InstallId))
            {
                this.configProps.InstallId = CreateInstallId();
            }

            if (this.configProps.BackupDestinations.Count == 0)
            {
                string path = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                    (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Name + " Backup");
                this.configProps.BackupDestinations.Add(new LocalBackupDestination(
                    new BackupDestinationIDProvider(this.configProps.BackupDestinations).GetNewBackupDestinationID(),
                    path,
                    this.staticData.Texts.DefaultLocalBackupName,
                    true));
                Logger.Trace("FirstRunner.Run: local backup destination: {0}", path);
            }

            this.configProps.FirstRunInitPerformed = true;

            Logger.Trace("FirstRunner.Run end");
            return Task.FromResult(0);
        }

        /// <summary>
        /// Three random hex digits: GuidEncoder places the install id in exactly three characters.
        /// </summary>
        private static string CreateInstallId()
        {
            byte[] bytes = new byte[2];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }

            return BitConverter.ToString(bytes).Replace("-", string.Empty).Substring(0, 3).ToLower();
        }
    }
}
