/*
 * Declares plain property containers for video stream settings: capability entries with a name, a
 * presentation and a value range or option list; the allowed choices per stream, with
 * codec-specific limits looked up by codec name; and one chosen configuration that carries its
 * allowed choices alongside. No type here checks a choice against its limits.
 */
using System.Collections.Generic;

namespace Melbeno.Settings.CameraSettings.StreamSettings
{
	public class ValueEntry
	{
		public string type { get; set; }
		public string unit { get; set; }
		public int min { get; set; }
		public int max { get; set; }
		/// <summary>
		/// Nested lists, so a single option can hold several strings.
		/// </summary>
		public List<List<string>> option { get; set; }
	}

	public class CapEntry
	{
		public string name { get; set; }
		public string presentation { get; set; }
		public ValueEntry value { get; set; }
	}

	public class StreamCapability
	{
		public List<CapEntry> basic { get; set; }
		public List<CapEntry> camera { get; set; }
	}

	public class CodecOptions
	{
		public int MinGOP { get; set; }
		public int MaxGOP { get; set; }
		public List<string> Profile { get; set; }
		public List<string> BitrateMode { get; set; }
		public int MinTargetBitrate { get; set; }
		public int MaxTargetBitrate { get; set; }
		public List<string> SmartStream { get; set; }
		public List<string> ExtensionOption { get; set; }
	}

	public class StreamOptions
	{
		public int DescriptionMaxLength { get; set; }
		/// <summary>
		/// Keyed by codec name, so the limits for the current StreamConfig.Codec are read from this
		/// dictionary.
		/// </summary>
		public Dictionary<string, CodecOptions> Codec { get; set; }
		public List<string> Resolution { get; set; }
		public List<string> FrameRate { get; set; }
		public int MinQuality { get; set; }
		public int MaxQuality { get; set; }
	}

	public class StreamConfig
	{
		public StreamOptions AvailableStreamOptions { get; set; }
		public string Description { get; set; }
		public string Codec { get; set; }
		public string Resolution { get; set; }
		public string FrameRate { get; set; }
		public int Quality { get; set; }
		public int GOP { get; set; }
		public string Profile { get; set; }
		public string BitrateMode { get; set; }
		public int TargetBitrate { get; set; }
		public string SmartStream { get; set; }
		public string ExtensionOption { get; set; }

		/// <summary>
		/// Shallow copy: AvailableStreamOptions is the same object in both configs, so changing its
		/// lists or dictionary shows up in the original too. The strings and ints are values or
		/// immutable, so they can be changed independently.
		/// </summary>
		public StreamConfig Clone()
		{
			StreamConfig config = new StreamConfig
			{
				AvailableStreamOptions = this.AvailableStreamOptions,
				Description = this.Description,
				Codec = this.Codec,
				Resolution = this.Resolution,
				FrameRate = this.FrameRate,
				Quality = this.Quality,
				GOP = this.GOP,
				Profile = this.Profile,
				BitrateMode = this.BitrateMode,
				TargetBitrate = this.TargetBitrate,
				SmartStream = this.SmartStream,
				ExtensionOption = this.ExtensionOption,
			};
			return config;
		}
	}
}
