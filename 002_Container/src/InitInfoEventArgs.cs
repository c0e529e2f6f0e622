using System;

namespace Container
{
	
	/// <summary>
	/// Initialization information
	/// </summary>
	public class InitInfoEventArgs : EventArgs
	{
		/// <summary>
		/// Carries the shared SystemInfo instance to handlers.
		/// </summary>
		public SystemInfo Info { get; set; }
	}
}
