/*
 * Holds the enum of decoder display output connector kinds, numbered from zero.
 */
namespace DecoderLib
{
    public enum DisplayChannelType
    {
        BNC = 0, VGA, HDMI, DVI
    };
}
