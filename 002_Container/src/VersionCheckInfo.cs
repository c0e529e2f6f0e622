namespace Container
{
	/// <summary>
	/// Version check result.
	/// </summary>
	public class VersionCheckInfo
	{
		/// <summary>
		/// Gets or sets a value indicating whether new versaion available.
		/// </summary>
		/// <value><c>true</c> if new versaion available; otherwise, <c>false</c>.</value>
		public bool NewVersionAvailable { get; set; }

		/// <summary>
		/// Gets or sets the name of current version.
		/// </summary>
		/// <value>The name.</value>
		public string CurrentVersionName { get; set; }

		/// <summary>
		/// Gets or sets the name of new version.
		/// </summary>
		/// <value>The name.</value>
		public string NewVersionName { get; set; }
	}
}
