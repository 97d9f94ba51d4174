// Stand-in for the vendor's C# declarations of HCNetSDK.dll: only the members DecoderLib uses,
// written from its callers. The native side is stubs/native/hcnetsdk.c; its C structs match these
// field for field.
using System.Runtime.InteropServices;

namespace CHCNetSDKNS
{
    public class CHCNetSDK
    {
        public const int MAX_DISP_CHAN = 8;
        public const int MAX_DISP_MODE = 32;
        public const int MAX_JOIN_DEC_CHAN = 36;
        public const int STREAM_MODE_UNION_SIZE = 300;

        /// <summary>
        /// Output resolutions. The values are this stand-in's own.
        /// </summary>
        public enum DISPLAY_MODE : uint
        {
            NOT_AVAILABLE = 0,
            SVGA_60HZ = 1,
            SVGA_75HZ = 2,
            XGA_60HZ = 3,
            XGA_75HZ = 4,
            SXGA_60HZ = 5,
            SXGA2_60HZ = 6,
            MODE_720P_60HZ = 7,
            MODE_720P_50HZ = 8,
            MODE_1080I_60HZ = 9,
            MODE_1080I_50HZ = 10,
            MODE_1080P_60HZ = 11,
            MODE_1080P_50HZ = 12,
            MODE_1080P_30HZ = 13,
            MODE_1080P_25HZ = 14,
            MODE_1080P_24HZ = 15,
            UXGA_60HZ = 16,
            UXGA_30HZ = 17,
            WSXGA_60HZ = 18,
            WUXGA_60HZ = 19,
            WUXGA_30HZ = 20,
            WXGA_60HZ = 21,
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct NET_DVR_DEVICEINFO_V30
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
            public byte[] sSerialNumber;
            public byte byChanNum;
            public byte byStartChan;
            public byte byDecChanNum;
            public byte byRes;
        }

        /// <summary>One kind of output: how many, the first display channel number, resolutions.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct NET_DVR_DISPINFO
        {
            public byte byChanNums;
            public byte byStartChan;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] byRes;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public uint[] dwSupportResolution;
        }

        /// <summary>Non-zero at a window-layout index when that layout is supported.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct NET_DVR_DISPMODE
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_DISP_MODE)]
            public byte[] byDispMode;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct NET_DVR_MATRIX_ABILITY_V41
        {
            public uint dwSize;
            public byte byDecChanNums;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] byRes;
            public NET_DVR_DISPINFO struVgaInfo;
            public NET_DVR_DISPINFO struBncInfo;
            public NET_DVR_DISPINFO struHdmiInfo;
            public NET_DVR_DISPINFO struDviInfo;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public NET_DVR_DISPMODE[] struDispMode;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct NET_DVR_MATRIX_VOUTCFG
        {
            public uint dwSize;
            public uint dwResolution;
            public uint dwWindowMode;
            public byte byVideoFormat;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_JOIN_DEC_CHAN)]
            public byte[] byJoinDecChan;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] byRes;
        }

        /// <summary>byBVGA holds the output kind (DecoderLib.DisplayChannelType); byDispStatus 1 is active.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct NET_DVR_DISP_CHAN_STATUS
        {
            public byte byDispStatus;
            public byte byBVGA;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] byRes;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct NET_DVR_DECODER_WORK_STATUS
        {
            public uint dwSize;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_DISP_CHAN)]
            public NET_DVR_DISP_CHAN_STATUS[] struDispChanStatus;
        }

        /// <summary>The stream-mode union: holds a NET_DVR_DEC_STREAM_DEV_EX or a NET_DVR_PU_STREAM_URL.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct NET_DVR_DEC_STREAM_MODE
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = STREAM_MODE_UNION_SIZE)]
            public byte[] byRes;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct NET_DVR_MATRIX_DEC_CHAN_INFO_V41
        {
            public uint dwSize;
            public byte byStreamMode;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] byRes;
            public NET_DVR_DEC_STREAM_MODE uDecStreamMode;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct NET_DVR_PU_STREAM_CFG_V41
        {
            public uint dwSize;
            public byte byStreamMode;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] byRes;
            public NET_DVR_DEC_STREAM_MODE uDecStreamMode;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct NET_DVR_STREAM_MEDIA_SERVER_CFG
        {
            public byte byValid;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 63)]
            public byte[] byRes;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct NET_DVR_DEV_CHAN_INFO_EX
        {
            public byte byChanType;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string byStreamId;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] byRes1;
            public uint dwChannel;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string byAddress;
            public ushort wDVRPort;
            public byte byTransProtocol;
            public byte byTransMode;
            public byte byFactoryType;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] byRes2;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string sUserName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string sPassword;
        }

        /// <summary>The IP-mode block of the stream-mode union.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct NET_DVR_DEC_STREAM_DEV_EX
        {
            public NET_DVR_STREAM_MEDIA_SERVER_CFG struStreamMediaSvrCfg;
            public NET_DVR_DEV_CHAN_INFO_EX struDevChanInfo;
        }

        /// <summary>The URL-mode block of the stream-mode union.</summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct NET_DVR_PU_STREAM_URL
        {
            public byte byEnable;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 240)]
            public string strURL;
            public byte byTransPortocol;
            public ushort wIPID;
            public byte byChannel;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
            public byte[] byRes;

            public void Init()
            {
                strURL = string.Empty;
                byRes = new byte[7];
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct NET_DVR_DEVICECFG_V40
        {
            public uint dwSize;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] sDVRName;
            public uint dwDVRID;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct NET_DVR_IPADDR
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string sIpV4;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] byIPv6;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct NET_DVR_ETHERNET_V30
        {
            public NET_DVR_IPADDR struDVRIP;
            public NET_DVR_IPADDR struDVRIPMask;
            public ushort wDVRPort;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] byMACAddr;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct NET_DVR_NETCFG_V30
        {
            public uint dwSize;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public NET_DVR_ETHERNET_V30[] struEtherNet;
            public NET_DVR_IPADDR struDnsServer1IpAddr;
            public NET_DVR_IPADDR struGatewayIpAddr;
            public byte byUseDhcp;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] byRes;
        }

        [DllImport("HCNetSDK.dll")]
        public static extern bool NET_DVR_Logout(int iUserID);

        [DllImport("HCNetSDK.dll")]
        public static extern bool NET_DVR_Cleanup();
    }
}
