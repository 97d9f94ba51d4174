/*
 * Describes one decoder device: its display outputs and camera channels, each kept in a dictionary
 * keyed by an unsigned number, plus the device name, type and output options. Equality compares
 * these fields, and the dictionaries are checked entry by entry through the DictionaryEqual
 * extension.
 */
using System.Collections.Generic;

namespace DecoderLib
{
    public class DecoderProfile
    {
        /// <summary>
        /// The constructor creates both dictionaries empty and selects VGA as the active output, so
        /// a fresh profile starts with non-null collections.
        /// </summary>
        public DecoderProfile()
        {
            DisplayChannelConfigs = new Dictionary<uint, DisplayChannelConfig>();
            CameraChannelConfigs = new Dictionary<uint, CameraChannelConfigBase>();
            ActiveDisplayChannel = DisplayChannelType.VGA;
        }

        public int ChannelNumber { get; set; }

        public Dictionary<uint, DisplayChannelConfig> DisplayChannelConfigs { get; set; }

        public Dictionary<uint, CameraChannelConfigBase> CameraChannelConfigs { get; set; }

        public DisplayChannelType ActiveDisplayChannel { get; set; }

        public bool Support1X2Mode { get; set; }

        public string DeviceName { get; set; }

        public string DeviceType { get; set; }

        public bool IsDorlezo { get; set;  }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var other = obj as DecoderProfile;

            if (other == null)
            {
                return false;
            }

            // For IsDorlezo profiles, 1X2 support and the active output are left out of the
            // comparison; only this side's flag decides that.
            if(!this.IsDorlezo)
            {
                if (!Support1X2Mode.Equals(other.Support1X2Mode) ||
                      !ActiveDisplayChannel.Equals(other.ActiveDisplayChannel))
                {
                    return false;
                }
            }

            // DeviceType and the other side's IsDorlezo are not compared. Values are compared with
            // their own Equals, so a camera entry of the other stream mode under the same key
            // makes the profiles unequal.
            if (DeviceName != other.DeviceName ||
                  !ChannelNumber.Equals(other.ChannelNumber) ||
                  !DisplayChannelConfigs.Count.Equals(other.DisplayChannelConfigs.Count) ||
                  !CameraChannelConfigs.Count.Equals(other.CameraChannelConfigs.Count) ||
                  !DisplayChannelConfigs.DictionaryEqual(other.DisplayChannelConfigs) ||
                  !CameraChannelConfigs.DictionaryEqual(other.CameraChannelConfigs))
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            // The hash uses only ChannelNumber, which Equals also compares, so equal profiles hash
            // alike.
            return ChannelNumber.GetHashCode();
        }
    }
}
