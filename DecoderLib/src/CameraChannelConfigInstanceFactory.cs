/*
 * Builds camera channel configs from an integer stream mode and converts a config to the other
 * mode. Both paths choose the concrete class by StreamModeType, and IP and URL are the only modes
 * that yield an instance.
 */
using System;

namespace DecoderLib
{
    public class CameraChannelConfigInstanceFactory
    {
        public static CameraChannelConfigBase GetCameraChannelConfigInstance(int streamMode)
        {
            // An integer that StreamModeType does not define becomes Invalid here, so the switch
            // falls to its default and the caller gets null rather than an exception.
            StreamModeType mode = GetType(streamMode);

            switch (mode)
            {
                case StreamModeType.IP:
                    return new CameraChannelConfigIpMode();

                case StreamModeType.URL:
                    return new CameraChannelConfigUrlMode();

                default:
                    return null;
            }
        }

        public static CameraChannelConfigBase ConvertCameraChannelConfigInstance(CameraChannelConfigBase oldConfig, StreamModeType mode)
        {
            // Asking for the mode the config already has throws ArgumentException. Any target mode
            // other than IP or URL throws NotImplementedException.
            if (oldConfig.StreamMode() == mode)
            {
                throw new ArgumentException("Don't need to convert this config instance.");
            }

            CameraChannelConfigBase ret;
            switch (mode)
            {
                case StreamModeType.IP:
                    ret = new CameraChannelConfigIpMode();
                    break;

                case StreamModeType.URL:
                    ret = new CameraChannelConfigUrlMode();
                    break;

                default:
                    throw new NotImplementedException();
            }

            // Only ChannelNumber carries over. Cam, IsDirty and mode-specific fields such as the
            // address or URL start at their defaults in the new instance.
            ret.ChannelNumber = oldConfig.ChannelNumber;

            return ret;
        }

        private static StreamModeType GetType(int streamMode)
        {
            if (Enum.IsDefined(typeof(StreamModeType), streamMode))
            {
                return (StreamModeType)streamMode;
            }

            return StreamModeType.Invalid;
        }
    }
}
