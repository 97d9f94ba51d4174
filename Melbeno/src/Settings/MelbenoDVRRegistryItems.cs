namespace Melbeno.Settings 
{
	/// <summary>
	/// Key paths are relative to a registry hive. The other fields are value names, each paired
	/// with a default stored as a string.
	/// </summary>
	public static class MelbenoDVRRegistryItems
	{
		public static readonly string POSSettings = @"Software\ZENLELIX Tech\Melbeno DVR\POSSettings";
		public static readonly string ScheduledAudioRecording = @"Software\ZENLELIX Tech\Melbeno DVR\ScheduledAudioRecording";

		// The key for the setting if the selectd channel will receive the analog multiplexe signal
		public static readonly string AnalogOutMultiplexer = @"Software\ZENLELIX Tech\Melbeno DVR\AnalogOutMultiplexer";

		public static readonly string REG_KEY_DVR_LANGUAGE = "Language";
		public static readonly string DEFAULT_DVR_LANGUAGE = "English";

		public static readonly string REG_KEY_SCRUB_TOGGLE_SWITCH = "ScrubThumbnailEnabled";
		/// <summary>
		/// The default is the text "true", so readers must parse it.
		/// </summary>
		public static readonly string DEFAULT_SCRUB_TOGGLE_SWITCH = "true";
	}
}
