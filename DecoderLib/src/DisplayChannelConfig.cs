/*
 * Settings for one display output: resolution, name, key, layout mode, output type, video format
 * and the resolutions it supports. Equality compares all of these except IsDirty, and the hash
 * uses ChannelKey alone.
 */
using System.Collections.Generic;
using System.Linq;

namespace DecoderLib
{
    public class DisplayChannelConfig
    {
        public DisplayChannelConfig()
        {
            // Starting with an empty list lets Equals call SequenceEqual on this side without a
            // null check.
            SupportedResolutions = new List<string>();
        }

        public string Resolution { get; set; }

        public string ChannelName { get; set; }

        public uint ChannelKey { get; set; }

        public uint LayoutMode { get; set; }

        public bool IsDirty { get; set; }

        public DisplayChannelType Type { get; set; }

        public byte VideoFormat { get; set; }

        public List<string> SupportedResolutions { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var other = obj as DisplayChannelConfig;

            if (other == null)
            {
                return false;
            }

            // The SequenceEqual check is order-sensitive. A list holding "720P_60HZ" then
            // "1080P_60HZ" differs from the same two in reverse, so the two configs are unequal.
            if (Resolution != other.Resolution ||
                  ChannelName != other.ChannelName ||
                  ChannelKey != other.ChannelKey ||
                  LayoutMode != other.LayoutMode ||
                  Type != other.Type ||
                  VideoFormat != other.VideoFormat ||
                  !SupportedResolutions.SequenceEqual(other.SupportedResolutions))
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            return ChannelKey.GetHashCode();
        }
    }
}
