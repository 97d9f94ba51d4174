using Melbeno.Core;
using Microsoft.Win32;

namespace Melbeno.Settings
{
	/// <summary>
	/// Provides information to system level settings
	/// made thru Registry.
	/// </summary>
	public static class SystemConfigure
	{
		public const string LogPixelsPath = @"Control Panel\Desktop";
		public const string LogPixelsKey = "LogPixels";

		/// <summary>
		/// 1440 twips per inch divided by dots per inch: 96 gives 15 and 144 gives 10. It is read
		/// once at type initialization, and a non-numeric value throws.
		/// </summary>
		public static readonly float Twips2PixelsRatio = (float)(1440.0f / float.Parse(Core.CRegistry.ReadRegKey(Registry.CurrentUser, LogPixelsPath, LogPixelsKey, "96")));
	}
}
