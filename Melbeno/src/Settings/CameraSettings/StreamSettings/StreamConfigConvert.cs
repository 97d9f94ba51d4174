/*
 * Translates stream settings between display names and code strings in both directions, with one
 * small table each for codec, profile, bitrate mode, smart stream and extension option. The
 * constructor fills all five tables, so lookups work on any new instance. Each XToValue method
 * scans its table by name, and each XToKey method scans it by code.
 */
using System.Collections.Generic;
using System.Linq;

namespace Melbeno.Settings.CameraSettings.StreamSettings
{
	public class StreamConfigConvert
	{
		/// <summary>
		/// Each pair is (name, code). Both columns are searched linearly, which is cheap at two or
		/// three entries.
		/// </summary>
		List<KeyValuePair<string, string>> _CodecTable = new List<KeyValuePair<string, string>>();
		List<KeyValuePair<string, string>> _ProfileTable = new List<KeyValuePair<string, string>>();
		List<KeyValuePair<string, string>> _BitrateModeTable = new List<KeyValuePair<string, string>>();
		List<KeyValuePair<string, string>> _SmartStreamTable = new List<KeyValuePair<string, string>>();
		List<KeyValuePair<string, string>> _ExtensionOptionTable = new List<KeyValuePair<string, string>>();

		public StreamConfigConvert()
		{
			InitCodecTable();
			InitProfileTable();
			InitBitrateModeTable();
			InitSmartStreamTable();
			InitExtensionOptionTable();
		}

		private void InitCodecTable()
		{
			_CodecTable.Add(new KeyValuePair<string, string>("H.264", "1"));
			_CodecTable.Add(new KeyValuePair<string, string>("MJPEG", "2"));
			_CodecTable.Add(new KeyValuePair<string, string>("H.265", "3"));
		}
		/// <summary>
		/// SingleOrDefault returns a default KeyValuePair when nothing matches, and its Value is
		/// null, so an unknown name yields null rather than an exception. Matching uses string
		/// equality, so case counts: "H.265" gives "3", while "h.265" gives null.
		/// </summary>
		public string CodecToValue(string key)
		{
			return _CodecTable.SingleOrDefault(p => p.Key == key).Value;
		}
		/// <summary>
		/// Reverse lookup, for example "2" gives "MJPEG". A second pair with the same code would
		/// make SingleOrDefault throw InvalidOperationException, so codes must stay unique within a
		/// table.
		/// </summary>
		public string CodecToKey(string value)
		{
			return _CodecTable.SingleOrDefault(p => p.Value == value).Key;
		}

		private void InitProfileTable()
		{
			// Entry order does not matter because lookups match by content. Codes need not be
			// consecutive: "Main" is "1" and "High" is "3".
			_ProfileTable.Add(new KeyValuePair<string, string>("High", "3"));
			_ProfileTable.Add(new KeyValuePair<string, string>("Main", "1"));
			_ProfileTable.Add(new KeyValuePair<string, string>("BaseLine", "0"));
		}
		public string ProfileToValue(string key)
		{
			return _ProfileTable.SingleOrDefault(p => p.Key == key).Value;
		}
		public string ProfileToKey(string value)
		{
			return _ProfileTable.SingleOrDefault(p => p.Value == value).Key;
		}

		private void InitBitrateModeTable()
		{
			_BitrateModeTable.Add(new KeyValuePair<string, string>("CBR", "1"));
			_BitrateModeTable.Add(new KeyValuePair<string, string>("VBR", "0"));
		}
		public string BitrateModeToValue(string key)
		{
			return _BitrateModeTable.SingleOrDefault(p => p.Key == key).Value;
		}
		public string BitrateModeToKey(string value)
		{
			return _BitrateModeTable.SingleOrDefault(p => p.Value == value).Key;
		}

		private void InitSmartStreamTable()
		{
			_SmartStreamTable.Add(new KeyValuePair<string, string>("Off", "0"));
			_SmartStreamTable.Add(new KeyValuePair<string, string>("SMART STREAM RC", "1"));
			_SmartStreamTable.Add(new KeyValuePair<string, string>("SMART STREAM ETC", "2"));
		}
		public string SmartStreamToValue(string key)
		{
			return _SmartStreamTable.SingleOrDefault(p => p.Key == key).Value;
		}
		public string SmartStreamToKey(string value)
		{
			return _SmartStreamTable.SingleOrDefault(p => p.Value == value).Key;
		}

		private void InitExtensionOptionTable()
		{
			_ExtensionOptionTable.Add(new KeyValuePair<string, string>("Off", "0"));
			_ExtensionOptionTable.Add(new KeyValuePair<string, string>("SVC-T On", "3"));
		}
		public string ExtensionOptionToValue(string key)
		{
			return _ExtensionOptionTable.SingleOrDefault(p => p.Key == key).Value;
		}
		public string ExtensionOptionToKey(string value)
		{
			return _ExtensionOptionTable.SingleOrDefault(p => p.Value == value).Key;
		}
	}
}
