/*
 * Camera channel config for IP streaming. It carries the address, in-camera channel, port and
 * credentials, and reports mode IP with the enum member's name as its mode string.
 */
namespace DecoderLib
{
    public class CameraChannelConfigIpMode : CameraChannelConfigBase
    {
        public override StreamModeType StreamMode()
        {
            return StreamModeType.IP;
        }

        public string IpAddress { get; set; }

        public string ChannelNumberInCamera { get; set; }

        public int Port { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public override string StreamModeString()
        {
            return StreamMode().ToString();
        }
    }
}
