/*
 * Maps between the display output names "VGA", "BNC", "HDMI" and "DVI" and DisplayChannelType. It
 * matches either an exact name or a name found inside a longer label, and each direction falls
 * back to VGA.
 */
namespace DecoderLib
{
    public class DisplayChannelConvert
    {
        public const string VGAString = "VGA";
        public const string BNCString = "BNC";
        public const string HDMIString = "HDMI";
        public const string DVIString = "DVI";

        public static DisplayChannelType ToType(string str)
        {
            // Matching is exact and case-sensitive, so "hdmi" or null falls to the default and
            // gives VGA.
            switch (str)
            {
                case VGAString:
                    return DisplayChannelType.VGA;

                case BNCString:
                    return DisplayChannelType.BNC;

                case HDMIString:
                    return DisplayChannelType.HDMI;

                case DVIString:
                    return DisplayChannelType.DVI;

                default:
                    return DisplayChannelType.VGA;
            }
        }

        public static string ToKeyString(DisplayChannelType type)
        {
            switch (type)
            {
                case DisplayChannelType.VGA:
                    return VGAString;

                case DisplayChannelType.BNC:
                    return BNCString;

                case DisplayChannelType.HDMI:
                    return HDMIString;

                case DisplayChannelType.DVI:
                    return DVIString;

                default:
                    // Any other enum value, such as one cast from an undefined integer, is written
                    // as "VGA".
                    return VGAString;
            }
        }

        public static DisplayChannelType FindType(string selectedOuputType)
        {
            // The checks run in the order VGA, HDMI, BNC, DVI, and the first name found anywhere
            // in the string wins. "HDMI to VGA" therefore gives VGA, and a label containing none
            // of the names also gives VGA.
            if (selectedOuputType.Contains(VGAString))
            {
                return DisplayChannelType.VGA;
            }

            if (selectedOuputType.Contains(HDMIString))
            {
                return DisplayChannelType.HDMI;
            }

            if (selectedOuputType.Contains(BNCString))
            {
                return DisplayChannelType.BNC;
            }

            if (selectedOuputType.Contains(DVIString))
            {
                return DisplayChannelType.DVI;
            }

            return DisplayChannelType.VGA;
        }
    }
}
