/*
 * Holds the settings shared by every camera channel config. Subclasses supply the stream mode as
 * an enum and as a string. Equality checks channel number, both mode forms and Cam, and the hash
 * uses channel number alone.
 */
using System;

namespace DecoderLib
{
    public abstract class CameraChannelConfigBase
    {
        public abstract StreamModeType StreamMode();

        public abstract string StreamModeString();

        public uint ChannelNumber { get; set; }

        public bool IsDirty { get; set; }

        public string Cam { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var other = obj as CameraChannelConfigBase;

            if (other == null)
            {
                return false;
            }

            // IsDirty is not compared, so configs that differ only in that flag are equal. The
            // IP-mode subclass keeps this Equals, so its address, port and credentials are ignored
            // too.
            if (ChannelNumber != other.ChannelNumber ||
                  !StreamMode().Equals(other.StreamMode()) ||
                  StreamModeString() != other.StreamModeString() ||
                  Cam != other.Cam)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            return ChannelNumber.GetHashCode();
        }
    }
}
