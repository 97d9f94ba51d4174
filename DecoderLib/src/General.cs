/*
 * Converts between the SDK's numeric display modes and fixed mode names, in both directions. The
 * two switches list the same modes, so a listed mode converted to its name converts back to the
 * same value. Unknown input gives an empty string in one direction and 0 in the other.
 */
using CHCNetSDKNS;

namespace DecoderLib
{
    public class General
    {
        /// <summary>
        /// Public, so callers can compare a resolution string with the same not-available name
        /// without repeating the literal.
        /// </summary>
        public const string NOT_AVAILABLE = "NOT_AVAILABLE";
        /// <summary>
        /// This and NOT_AVAILABLE are the only names kept as constants. Each is used in both
        /// switches, so the two directions cannot drift apart for those modes.
        /// </summary>
        private const string SVGA_60HZ = "SVGA_60HZ";

        ///<summary>
        /// 获取显示模式字符串
        ///</summary>
        public static string GetResolutionString(uint dwRes)
        {
            // Stays empty when dwRes matches no listed mode, because the switch has no default.
            string strReturn = "";

            switch (dwRes)
            {
                // Each case casts an enum member to uint so it can be compared with the raw uint
                // argument. The numeric values come from the enum and are not repeated here.
                case (uint) CHCNetSDK.DISPLAY_MODE.NOT_AVAILABLE:
                    strReturn = NOT_AVAILABLE;
                    break;

                case (uint) CHCNetSDK.DISPLAY_MODE.SVGA_60HZ:
                    strReturn = SVGA_60HZ;
                    break;

                case (uint)CHCNetSDK.DISPLAY_MODE.SVGA_75HZ:
                    strReturn = "SVGA_75HZ";
                    break;

                case (uint)CHCNetSDK.DISPLAY_MODE.XGA_60HZ:
                    strReturn = "XGA_60HZ";
                    break;

                case (uint)CHCNetSDK.DISPLAY_MODE.XGA_75HZ:
                    strReturn = "XGA_75HZ";
                    break;

                case (uint)CHCNetSDK.DISPLAY_MODE.SXGA_60HZ:
                    strReturn = "SXGA_60HZ";
                    break;

                case (uint)CHCNetSDK.DISPLAY_MODE.SXGA2_60HZ:
                    strReturn = "SXGA2_60HZ";
                    break;

                // The MODE_ prefix is dropped from the names of the 720P and 1080 modes, so these
                // strings differ from their enum member names, unlike the SVGA, XGA and similar
                // modes.
                case (uint)CHCNetSDK.DISPLAY_MODE.MODE_720P_60HZ:
                    strReturn = "720P_60HZ";
                    break;

                case (uint)CHCNetSDK.DISPLAY_MODE.MODE_720P_50HZ:
                    strReturn = "720P_50HZ";
                    break;

                case (uint)CHCNetSDK.DISPLAY_MODE.MODE_1080I_60HZ:
                    strReturn = "1080I_60HZ";
                    break;

                case (uint)CHCNetSDK.DISPLAY_MODE.MODE_1080I_50HZ:
                    strReturn = "1080I_50HZ";
                    break;

                case (uint)CHCNetSDK.DISPLAY_MODE.MODE_1080P_60HZ:
                    strReturn = "1080P_60HZ";
                    break;

                case (uint)CHCNetSDK.DISPLAY_MODE.MODE_1080P_50HZ:
                    strReturn = "1080P_50HZ";
                    break;

                case (uint)CHCNetSDK.DISPLAY_MODE.MODE_1080P_30HZ:
                    strReturn = "1080P_30HZ";
                    break;

                case (uint)CHCNetSDK.DISPLAY_MODE.MODE_1080P_25HZ:
                    strReturn = "1080P_25HZ";
                    break;

                case (uint)CHCNetSDK.DISPLAY_MODE.MODE_1080P_24HZ:
                    strReturn = "1080P_24HZ";
                    break;

                // UXGA and WUXGA each have a 60 Hz and a 30 Hz entry, and each entry has its own
                // enum member and name.
                case (uint)CHCNetSDK.DISPLAY_MODE.UXGA_60HZ:
                    strReturn = "UXGA_60HZ";
                    break;

                case (uint)CHCNetSDK.DISPLAY_MODE.UXGA_30HZ:
                    strReturn = "UXGA_30HZ";
                    break;

                case (uint)CHCNetSDK.DISPLAY_MODE.WSXGA_60HZ:
                    strReturn = "WSXGA_60HZ";
                    break;

                case (uint)CHCNetSDK.DISPLAY_MODE.WUXGA_60HZ:
                    strReturn = "WUXGA_60HZ";
                    break;

                case (uint)CHCNetSDK.DISPLAY_MODE.WUXGA_30HZ:
                    strReturn = "WUXGA_30HZ";
                    break;

                case (uint)CHCNetSDK.DISPLAY_MODE.WXGA_60HZ:
                    strReturn = "WXGA_60HZ";
                    break;
            }
            return strReturn;
        }

        ///<summary>
        /// 获取显示模式值
        ///</summary>
        public static uint GetResolutionValue(string str)
        {
            // Starts at 0, so an unmatched name returns 0; the default branch sets the same value.
            uint dwRes = 0;

            switch (str)
            {
                // Matching is exact and case-sensitive, so "720p_60hz" or "MODE_720P_60HZ" matches
                // nothing and gives 0.
                case NOT_AVAILABLE:
                    dwRes = (uint)CHCNetSDK.DISPLAY_MODE.NOT_AVAILABLE;
                    break;

                case SVGA_60HZ:
                    dwRes = (uint)CHCNetSDK.DISPLAY_MODE.SVGA_60HZ;
                    break;

                case "SVGA_75HZ":
                    dwRes = (uint)CHCNetSDK.DISPLAY_MODE.SVGA_75HZ;
                    break;

                case "XGA_60HZ":
                    dwRes = (uint)CHCNetSDK.DISPLAY_MODE.XGA_60HZ;
                    break;

                case "XGA_75HZ":
                    dwRes = (uint)CHCNetSDK.DISPLAY_MODE.XGA_75HZ;
                    break;

                case "SXGA_60HZ":
                    dwRes = (uint)CHCNetSDK.DISPLAY_MODE.SXGA_60HZ;
                    break;

                case "SXGA2_60HZ":
                    dwRes = (uint)CHCNetSDK.DISPLAY_MODE.SXGA2_60HZ;
                    break;

                // These are the names GetResolutionString produces, without the MODE_ prefix, so a
                // string built from the enum member name does not match here.
                case "720P_60HZ":
                    dwRes = (uint)CHCNetSDK.DISPLAY_MODE.MODE_720P_60HZ;
                    break;

                case "720P_50HZ":
                    dwRes = (uint)CHCNetSDK.DISPLAY_MODE.MODE_720P_50HZ;
                    break;

                case "1080I_60HZ":
                    dwRes = (uint)CHCNetSDK.DISPLAY_MODE.MODE_1080I_60HZ;
                    break;

                case "1080I_50HZ":
                    dwRes = (uint)CHCNetSDK.DISPLAY_MODE.MODE_1080I_50HZ;
                    break;

                case "1080P_60HZ":
                    dwRes = (uint)CHCNetSDK.DISPLAY_MODE.MODE_1080P_60HZ;
                    break;

                case "1080P_50HZ":
                    dwRes = (uint)CHCNetSDK.DISPLAY_MODE.MODE_1080P_50HZ;
                    break;

                // 1080P has five rates here (60, 50, 30, 25 and 24 Hz), each a separate value, so
                // the rate suffix must match exactly.
                case "1080P_30HZ":
                    dwRes = (uint)CHCNetSDK.DISPLAY_MODE.MODE_1080P_30HZ;
                    break;

                case "1080P_25HZ":
                    dwRes = (uint)CHCNetSDK.DISPLAY_MODE.MODE_1080P_25HZ;
                    break;

                case "1080P_24HZ":
                    dwRes = (uint)CHCNetSDK.DISPLAY_MODE.MODE_1080P_24HZ;
                    break;

                case "UXGA_60HZ":
                    dwRes = (uint)CHCNetSDK.DISPLAY_MODE.UXGA_60HZ;
                    break;

                case "UXGA_30HZ":
                    dwRes = (uint)CHCNetSDK.DISPLAY_MODE.UXGA_30HZ;
                    break;

                case "WSXGA_60HZ":
                    dwRes = (uint)CHCNetSDK.DISPLAY_MODE.WSXGA_60HZ;
                    break;

                case "WUXGA_60HZ":
                    dwRes = (uint)CHCNetSDK.DISPLAY_MODE.WUXGA_60HZ;
                    break;

                case "WUXGA_30HZ":
                    dwRes = (uint)CHCNetSDK.DISPLAY_MODE.WUXGA_30HZ;
                    break;

                case "WXGA_60HZ":
                    dwRes = (uint)CHCNetSDK.DISPLAY_MODE.WXGA_60HZ;
                    break;

                // A null string also lands here, because a switch on a null string takes the
                // default branch.
                default:
                    dwRes = 0;
                    break;
            }
            return dwRes;
        }
    }
}
