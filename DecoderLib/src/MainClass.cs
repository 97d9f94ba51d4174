namespace DecoderLib
{
    public enum ChannelType
    {
        Normal = 0, ChannelZero = 1, StreamId = 2
    };
 
    public enum StreamModeType
    {
        Invalid = 0, IP = 1, URL = 2, Ddns = 3,
        // The names the other parts use for the same modes
        NONE = Invalid, Ip = IP, Ip_Mode = IP, LiveMode = IP, RTSP = IP, Url = URL, Url_Mode = URL, Dvr = URL, Synacast = URL
    };
}
