/*
 * Camera channel config for URL streaming with a main URL and a sub URL. It overrides equality to
 * compare both URLs as well as the channel and mode fields, but leaves Cam out of the comparison.
 */
using System;

namespace DecoderLib
{
    public class CameraChannelConfigUrlMode : CameraChannelConfigBase
    {
        public override StreamModeType StreamMode()
        {
            return StreamModeType.URL;
        }

        public override string StreamModeString()
        {
            return "URL";
        }

        public string Url { get; set; }

        public string SubUrl { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // The cast requires the other object to be URL mode, so an IP-mode config with the
            // same channel number is never equal to this one.
            var other = obj as CameraChannelConfigUrlMode;

            if (other == null)
            {
                return false;
            }

            if (!ChannelNumber.Equals(other.ChannelNumber) ||
                  !StreamMode().Equals(other.StreamMode()) ||
                  StreamModeString() != other.StreamModeString() ||
                  Url != other.Url ||
                  SubUrl != other.SubUrl)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A null Url hashes as 0, as Equals tolerates null Url.
        /// </summary>
        public override int GetHashCode()
        {
            // Configs that are equal under Equals have the same Url, so hashing on Url alone keeps
            // equal objects on equal hashes.
            return Url?.GetHashCode() ?? 0;
        }
    }
}
