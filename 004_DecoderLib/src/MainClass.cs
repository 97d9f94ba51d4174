namespace DecoderLib
{
    public enum ChannelType
    {
        Normal = 0, ChannelZero = 1, StreamId = 2
    };
 
    public enum StreamModeType
    {
        Invalid = 0, IP = 1, URL = 2, Ddns = 3
    };
}
