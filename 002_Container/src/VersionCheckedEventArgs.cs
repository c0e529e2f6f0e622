using System;

namespace Container
{
	/// <summary>
	/// Completion of version checking.
	/// </summary>
	public class VersionCheckedEventArgs : EventArgs
	{
		/// <summary>
		/// Gets or sets the version check info.
		/// </summary>
		/// <value>Version check info.</value>
		public VersionCheckInfo VersionCheckInfo { get; set; }
	}
}
