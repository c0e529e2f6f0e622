namespace Container
{
	using System;
	using System.IO;
	using System.Net;
	using System.Text.RegularExpressions;
	using System.Threading;
	using System.Threading.Tasks;
	using Utils;

	/// <summary>
	/// Checker of an application new version.
	/// </summary>
	public class NewVersionChecker
	{
		/// <summary>
		/// Occurs when version have been checked.
		/// </summary>
		public event EventHandler<VersionCheckedEventArgs> VersionChecked;

		/// <summary>
		/// The license type requestor.
		/// </summary>
		public Func<LicenseController.LicenseType> LicenseRequestor;

		public Func<Task<int>> BackupDirectorySizeMbsRequestorAsync;

		/// <summary>
		/// Installation identifier.
		/// </summary>
		private string installId = string.Empty;
		/// <summary>
		/// Url of the deployment directory
		/// </summary>
		private string deployUrl = string.Empty;
		/// <summary>
		/// Application code (put into the code greneration request query)
		/// </summary>
		private int appCode = -1;
		/// <summary>
		/// Last time a version have been checked.
		/// </summary>
		private DateTime lastVersionCheckTime = default(DateTime);
		/// <summary>
		/// Period of version checking.
		/// </summary>
		private TimeSpan versionCheckPeriod = default(TimeSpan);

		/// <summary>
		/// Shared system information instance
		/// </summary>
		private SystemInfo sysInfo = null;

		/// <summary>
		/// Initializes a new instance of the NewVersionChecker class.
		/// </summary>
		/// <param name="deployUrl">Url of the deployment directory.</param>
		/// <param name="lastVersionCheckTime">Last time a version have been checked.</param>
		/// <param name="versionCheckPeriod">Period of version checking.</param>
		/// <param name="appCode">Application code (put into the code greneration request query).</param>
		/// <param name="sysInfo">Shared system information instance.</param>
		public NewVersionChecker(string deployUrl, DateTime lastVersionCheckTime, TimeSpan versionCheckPeriod, int appCode, SystemInfo sysInfo)
		{
			this.lastVersionCheckTime = lastVersionCheckTime;
			this.versionCheckPeriod = versionCheckPeriod;
			this.appCode = appCode;
			this.deployUrl = deployUrl;
			this.sysInfo = sysInfo;

			this.installId = this.GetInstallId();
			// The background thread starts at once. LicenseRequestor and
			// BackupDirectorySizeMbsRequestorAsync must be set within its first 60 seconds;
			// otherwise building the URL throws, the error is logged, and that check reports no
			// new version.
			this.Start();
		}

		/// <summary>
		/// Checks for new version asynchronously.
		/// </summary>
		/// <returns>New version information.</returns>
		public async Task<VersionCheckInfo> CheckForNewVersionAsync()
		{
			Logger.Trace("NewVersionChecker.CheckForNewVersionAsync begin");

			var result = new VersionCheckInfo()
			{
				NewVersionAvailable = false,
				NewVersionName = string.Empty,
				CurrentVersionName = string.Empty,
			};

			try
			{
				// get local version
				var localVersion = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();

				// save current version info
				result.CurrentVersionName = localVersion;

				// get the newest server version
				string v = await this.GetVersionCheckUrlAsync();
				var newestDirectoryName = await GetNextDirectoryName(System.Reflection.Assembly.GetEntryAssembly().GetName().Version, v);

				if (!string.IsNullOrEmpty(newestDirectoryName))
				{
					// compare versions
					if (!localVersion.Contains(newestDirectoryName.Trim()))
					{
						result.NewVersionAvailable = true;
						result.NewVersionName = newestDirectoryName.Trim();
					}
					Logger.Trace("NewVersionChecker.CheckForNewVersionAsync: localVersion: {0} serverVersion: {1}", localVersion, newestDirectoryName);
				}
				else
				{
					Logger.Trace("Utils.CheckForNewVersionAsync: newestDirectoryName is empty");
				}
				// If this upload fails, the catch below keeps the values already set in result, so
				// a version found above is still reported.
				await LogUploader.Upload(sysInfo.Config.InstallId);
			}
			catch (Exception e)
			{
				Logger.Error("NewVersionChecker.CheckForNewVersionAsync can't check for new verison:");
				Logger.Error(e.Message);
				Logger.Error(e.StackTrace);
				Logger.Error(e.ToString());
			}
			
			Logger.Trace("NewVersionChecker.CheckForNewVersionAsync end");

			return result;
		}

		/// <summary>
		/// Gets the next directory (with greater version) for the specified version
		/// </summary>
		/// <param name="currentVersion">Current version</param>
		/// <param name="url">URL where the versions are stored</param>
		/// <returns>The next directory (with greater version) for the specified version</returns>
		private async Task<string> GetNextDirectoryName(Version currentVersion, string url)
		{
			var directories = await this.GetDirectoryVersionNames(url);

			string nextVersionDirectory = string.Empty;

			// 1. sort the directories
			directories.Sort(new VersionComparer());

			Logger.Trace("NewVersionChecker.GetNextDirectoryName: sorted directories:");
			directories.ForEach(d => Logger.Trace("NewVersionChecker.GetNextDirectoryName: {0}", d));

			// 2. find the next version directory
			foreach (var d in directories)
			{
				// the result, found the directory with the bigger name
				var v = new Version(d);
				if (currentVersion.CompareTo(v) < 0)
				{
					nextVersionDirectory = d;
					break;
				}
			}
			Logger.Trace("NewVersionChecker.GetNextDirectoryName: nextVersionDirectory: {0}", nextVersionDirectory);
			return nextVersionDirectory;
		}
		
		/// <summary>
		/// Gets the directory version names.
		/// </summary>
		/// <returns>List of version names.</returns>
		/// <param name="url">URl where the directories are stored</param>
		private async Task<System.Collections.Generic.List<string>> GetDirectoryVersionNames(string url)
		{
			var result = new System.Collections.Generic.List<string>();
			
			try
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);

				string html = await Utils.Updater.Downloader.GetResponseFromServer(request);
				Regex regex = new Regex("<a href=\".*\">(?<name>.*)</a>");
				var matches = regex.Matches(html);
				if (matches.Count > 0)
				{
					// search each string for the link text
					foreach (Match match in matches)
					{
						// make sure there's a match
						if (match.Success)
						{
							// make sure there are groups
							if (match.Groups.Count > 0)
							{
								// find the link
								var link = match.Groups[0].ToString();
								regex = new Regex("(?<=\\bhref=\")[^\"]*");
								var m = regex.Match(link);
								// get only directories
								if (m.Value.EndsWith("/"))
								{
									var name = m.Value;
									name = name.Replace("/", string.Empty);
									Version version = new Version();
									if (Version.TryParse(name, out version))
									{
										result.Add(name);
									}
								}
							}
						}
					}
				}
			}
			catch (WebException e)
			{
				Logger.Error("NewVersionChecker.GetDirectoryVersionNames:  Error accessing Url: {0}", url);
				// The error is rethrown after the URL is logged, and CheckForNewVersionAsync
				// catches it.
				throw e;
			}
			
			return result;
		}

		/// <summary>
		/// Gets the install id.
		/// </summary>
		/// <returns>Install id.</returns>
		private string GetInstallId()
		{
			return this.sysInfo.Config.InstallId;
		}

		/// <summary>
		/// Start to check for new updates
		/// </summary>
		private void Start()
		{
			var thread = new Thread(new ThreadStart
			(
				delegate { this.NewVersionCheck(this); }
			));
			thread.IsBackground = true;
			thread.Start();
		}

		/// <summary>
		/// Checks for new version.
		/// </summary>
		/// <param name="versionChecker">NewVersionChecker instance.</param>
		private void NewVersionCheck(NewVersionChecker versionChecker)
		{
			int sleepTime = 60*1000;
			Logger.Trace("NewVersionCheck thread started. Wait for {0} msecs.", sleepTime);
			Thread.Sleep(sleepTime);
			// this is the time of running of the next checking
			// it is needed because when sleeping we lost the system clock ajustments
			DateTime nextRun = DateTime.Now;
			// zero elapsed time. Needed to prevent unnecessary sleeping sessions during the next run
			Thread.Sleep(100);
			// check
			for (;;)
			{
				if (nextRun < DateTime.Now)
				{
					Logger.Trace("NewVersionCheck start checking");
					// A check runs only once lastVersionCheckTime plus the period has passed. For
					// example, a last check at 10:00 with a one-day period is skipped until 10:00
					// the next day.
					if (this.lastVersionCheckTime + this.versionCheckPeriod < DateTime.Now && VersionCheckingEnabled())
					{
						// if currenlty checking is allowed
						VersionCheckInfo versionCheckInfo = AsyncHelpers.RunSync(this.CheckForNewVersionAsync);

						if (versionCheckInfo.NewVersionAvailable)
						{
							Logger.Trace("NewVersionCheck new version available: {0}", versionCheckInfo.NewVersionName);
						}
						else
						{
							Logger.Trace("NewVersionCheck no new version");
						}

						this.lastVersionCheckTime = DateTime.Now;

						var handler = versionChecker.VersionChecked;
						if (handler != null)
						{
							// The event is raised on this background thread with a null sender.
							handler(null, new VersionCheckedEventArgs() { VersionCheckInfo = versionCheckInfo });
						}
					}
					else
					{
						Logger.Trace("NewVersionCheck don't check: LastVersionCheckTime " + this.lastVersionCheckTime.ToString());
					}

					// nextRun moves forward whether or not a check ran: to one period after the last
					// check while that is still ahead, else a period from now. Between runs the
					// thread wakes every 10 minutes, so a check can start up to 10 minutes late.
					nextRun = (this.lastVersionCheckTime + this.versionCheckPeriod > DateTime.Now ? this.lastVersionCheckTime : DateTime.Now) + this.versionCheckPeriod;
					Logger.Trace("NewVersionCheck next version check at: " + nextRun);
				}
				else
				{
					// 10 minutes
					Thread.Sleep(10 * 60 * 1000);
				}
			}
		}

		/// <summary>
		/// Checks if version checking is allowed.
		/// </summary>
		/// <returns>True if allowed.</returns>
		private bool VersionCheckingEnabled()
		{
			bool result = true;
			try
			{
				if (this.sysInfo.Config.CheckForNewVersion != null)
				{
					// A null setting leaves checking enabled.
					result = (bool)this.sysInfo.Config.CheckForNewVersion;
				}
			}
			catch (Exception e)
			{
				Logger.Error(e.ToString());
			}
			return result;
		}

		/// <summary>
		/// Gets the version check URL asynchronously.
		/// </summary>
		/// <returns>URL to check the new version.</returns>
		private async Task<string> GetVersionCheckUrlAsync()
		{
			if (this.LicenseRequestor == null)
			{
				throw new InvalidOperationException("LicenseRequestor is null");
			}

			if (BackupDirectorySizeMbsRequestorAsync == null)
			{
				throw new InvalidOperationException("BackupDirectorySizeMbsRequestor is null");
			}

			var licenseType = this.LicenseRequestor();
			var backupDirectorySizeMbs = await this.BackupDirectorySizeMbsRequestorAsync();
			var localVersion = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();
			var code = GuidEncoder.Generate(
												GuidEncoder.GuidEncoderVersion.Zero, 
												this.installId, 
												licenseType,
												backupDirectorySizeMbs,
												this.appCode, 
												localVersion);
			// The query carries a single code built from the install id, licence type, backup
			// size, app code and local version.
			var reportUrl = string.Format("{0}?id={1}", this.deployUrl, code);

			return reportUrl;
		}		

		/// <summary>
		/// Compares two strings as versions.
		/// </summary>
		private class VersionComparer : System.Collections.Generic.IComparer<string>
		{
			/// <summary>
			/// Compares two strings as versions. Example: 2.1.0.1 and 2.1.0.2.
			/// </summary>
			/// <param name="x">First version.</param>
			/// <param name="y">Second version/</param>
			public int Compare(string x, string y)
			{
				// new Version throws on non-version text. The names here have already passed
				// Version.TryParse.
				var vX = new Version(x);
				var vY = new Version(y);

				return vX.CompareTo(vY);
			}
		}
	}
}
