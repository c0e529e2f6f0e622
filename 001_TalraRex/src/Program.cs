using System;
using Container;
using Container.Services.Config;
using System.Windows.Forms;
using Utils;
using System.Drawing;
using TalraRex.Config;

namespace TalraRex
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                var programRunner = new ProgramRunner();
                int appCode = 5;
                string deployUrl = "https://www.vendor.example/deploy/talrarex";

                string BACKUPTOCLOUDURL = "https://www.vendor.example/0802";
                string GUID = "00000000-0000-0000-0000-000000000000";
                string APPNAME = "TalraRex";
                string PRODUCTURL = "https://www.vendor.example/products/talrarex/";
                string BUYNOWURL = "https://www.vendor.example/c524";
                string CONTACTSUPPORTURL = "https://www.vendor.example/6516";
                string PROVIDEFEEDBACKURL = "https://www.vendor.example/1402";
                string KNOWLEDGEBASEURL = "https://www.vendor.example/d4ef";


                // Runs when the runner asks for setup data, so it is filled only after Run starts.
                programRunner.InitInfoRequired += (object o, InitInfoEventArgs e) =>
                {
                    e.Info.StaticData = new TalraRexStaticData(new TalraRexTexts());
                    e.Info.ConfigConverter = new TalraRexConfigConverter();
                    // Created before the backup engine, which receives it as its config.
                    e.Info.Config = ConfigCreator.CreateConfigProps(typeof(TalraRexConfigProps));
                    // The temporary directory is prepared here, once each time this handler runs.
                    e.Info.BackupController = new SlackBackupEngine(new CustomBackupExceptionDetector(), e.Info.Config, e.Info.StaticData.PrepareTemporaryDirectory());
                    e.Info.Args = args;
                    e.Info.BalloonTitle = APPNAME;
                    e.Info.BalloonStillRunningText = APPNAME + " is still running!";
                    e.Info.AboutWebsiteCaption = "www.vendor.example";
                    e.Info.UpdateVersionLink = PRODUCTURL;
                    e.Info.AboutWebsiteLink = "www.vendor.example";
                    e.Info.MainFormText = APPNAME;
                    e.Info.CopyrightText = APPNAME + " © Obladex";
                    e.Info.LicenseExpiredActionMessage = "Backup is not performed";
                    e.Info.BuyLink = BUYNOWURL;
                    e.Info.ContactSupportLink = CONTACTSUPPORTURL;
                    e.Info.GiveFeedbackLink = PROVIDEFEEDBACKURL;
                    e.Info.DeployUrl = deployUrl;
                    e.Info.AppId = GUID;
                    e.Info.AppCode = appCode;
                    e.Info.OnlineKBLink = KNOWLEDGEBASEURL;
                    e.Info.BackupToCloudLink = BACKUPTOCLOUDURL;
                    // Main window is 440 by 270 pixels; SettingsRatio 1 keeps the settings size
                    // equal to it.
                    e.Info.SizeProperties = new SizeProperties()
                    {
                        MainFormSize = new Size(440, 270),
                        SettingsRatio = 1d,
                    };
                };

                programRunner.Run();
            }
            catch (Exception ex)
            {
                // Message, stack trace and full text are logged separately; startup failures end
                // the process without rethrowing.
                Logger.Error("Main exception: {0}", ex.Message);
                Logger.Error("Main exception: {0}", ex.StackTrace);
                Logger.Error("Main exception: {0}", ex.ToString());
            }
        }
    }
}
