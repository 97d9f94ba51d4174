/*
 * Three channel kinds, with the fixed values 0, 1 and 2.
 */
namespace DecoderLib
{
    public enum ChannelType
    {
        Normal = 0, ChannelZero = 1, StreamId = 2
    };
}
