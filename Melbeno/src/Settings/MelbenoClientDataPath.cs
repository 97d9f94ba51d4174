/*
 * Exposes a local and a common application data folder, both built from one fixed relative path,
 * plus that relative path itself. Both folders are resolved once, in the static constructor, on
 * first use of the class.
 */
using Melbeno.Utils;

namespace Melbeno.Settings
{
	public static class MelbenoClientDataPath
	{
		private const string CLIENT_DATA_PATH = @"ZENLELIX Tech\Melbeno Client";

		static MelbenoClientDataPath()
		{
			MelbenoClientLocalAppDataPath = SpecialFolderHelper.GetProgramLocalAppDataPath(CLIENT_DATA_PATH);
			MelbenoClientCommonAppDataPath = SpecialFolderHelper.GetProgramCommonAppDataPath(CLIENT_DATA_PATH);
		}

		public static string MelbenoClientLocalAppDataPath { get; private set; }
		public static string MelbenoClientCommonAppDataPath { get; private set; }

		public static string MelbenoClientRelativeDataPath => CLIENT_DATA_PATH;
	}
}
