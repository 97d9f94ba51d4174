/*
 * Wraps functions of the native decoder SDK library, which a shared DllInvoke loads once from the
 * application base directory. Each public method looks up its export by name on every call, casts
 * the result to a private delegate whose signature mirrors the native one, and forwards its
 * arguments. The methods return false, or an error code of 1, when the library could not be
 * loaded. Structures passed by ref are filled in or read by the native side. The configuration
 * calls pass a raw buffer and its size, leaving the buffer layout to the caller.
 */
using CHCNetSDKNS;
using System;
using System.Runtime.InteropServices;

namespace DecoderLib
{
    public class DllHelper
    {
        /// <summary>
        /// Sequential layout places the fields in declaration order, size first and quality second,
        /// so the native side sees them in that order. Reordering the fields changes which value it
        /// reads as which.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct NET_DVR_JPEGPARA
        {
            public ushort wPicSize;

            public ushort wPicQuality;
        }

        /// <summary>
        /// Each delegate type describes one native signature for
        /// Marshal.GetDelegateForFunctionPointer. Parameter types and ref modifiers must match the
        /// export exactly, or the call passes corrupted arguments.
        /// </summary>
        private delegate bool NET_DVR_CaptureJPEGPictureApi(int lUserID, int lChannel, ref NET_DVR_JPEGPARA lpJpegPara, string sFileName);

        private delegate bool NET_DVR_CaptureJPEGPicture_NewApi(int lUserID, int lChannel, ref NET_DVR_JPEGPARA lpJpegPara, byte[] lpsJpegPicBuffer, UInt32 dwPicSize, ref UInt32 lpSizeReturned);

        private delegate bool MatrixGetDisplayCfgV41Api(int lUserId, uint dwDispChanNum, ref CHCNetSDK.NET_DVR_MATRIX_VOUTCFG lpDisplayCfg);

        private delegate bool MatrixGetDecChanInfoV41Api(int lUserId, uint dwDecChanNum, ref CHCNetSDK.NET_DVR_MATRIX_DEC_CHAN_INFO_V41 lpOuter);

        private delegate bool MatrixSetDecChanInfoV41Api(int lUserId, uint dwDecChanNum, ref CHCNetSDK.NET_DVR_PU_STREAM_CFG_V41 lpOuter);

        private delegate bool GetDeviceAbilityApi(int lUserId, uint dwAbilityType, IntPtr pInBuf, uint dwInLength, IntPtr pOutBuf,uint dwOutLength);

        private delegate bool MatrixSetDisplayCfgV41Api(int lUserId,uint dwDispChanNum,ref CHCNetSDK.NET_DVR_MATRIX_VOUTCFG lpDisplayCfg) ;

        private delegate bool NET_DVR_MatrixStopDynamicApi(int lUserID, uint lChannel);

        private delegate bool MatrixGetDeviceStatusApi(int lUserId, ref CHCNetSDK.NET_DVR_DECODER_WORK_STATUS lpOuter);
        
        private delegate int LoginApi(string sDvrip, Int32 wDvrPort, string sUsername, string sPassword, ref CHCNetSDK.NET_DVR_DEVICEINFO_V30 lpDeviceInfo);

        private delegate bool NET_DVR_GetDVRConfigApi(int lUserID, uint dwCommand, int lChannel, IntPtr lpOutBuffer,uint dwOutBufferSize, ref UInt32 lpBytesReturned);
        
        private delegate bool NET_DVR_SetDVRConfigApi(int lUserID, uint dwCommand, Int32 lChannel, IntPtr lpInBuffer, uint dwInBufferSize);
        
        private delegate string GetLastErrorMsgApi(ref Int32 pErrorNo);
        
        private delegate bool InitApi();
        
        private delegate UInt32 GetLastErrorApi();

        /// <summary>
        /// The field is static readonly, so the library is loaded once, when DllHelper is first
        /// used, and is not freed while this field holds it. If the load fails, every Invoke lookup
        /// returns null.
        /// </summary>
        private static readonly DllInvoke Invoker = new DllInvoke(AppDomain.CurrentDomain.BaseDirectory + "HCNetSDK.dll");

        public static bool MatrixStopDynamic(int lUserId, uint dwDecChanNum)
        {
            var obj = Invoker.Invoke("NET_DVR_MatrixStopDynamic", typeof(NET_DVR_MatrixStopDynamicApi));
            // The short-circuit keeps a null lookup from being invoked. Each bool wrapper below
            // uses the same pattern to return false.
            return obj != null && ((NET_DVR_MatrixStopDynamicApi)obj)(lUserId, dwDecChanNum);
        }

        public static int Login(string sDvrip, Int32 wDvrPort, string sUsername, string sPassword, ref CHCNetSDK.NET_DVR_DEVICEINFO_V30 lpDeviceInfo)
        {
            return ((LoginApi) Invoker.Invoke("NET_DVR_Login_V30", typeof (LoginApi)))(sDvrip, wDvrPort, sUsername, sPassword, ref lpDeviceInfo);
        }

        public static bool Init()
        {
            var apiObj = Invoker.Invoke("NET_DVR_Init", typeof (InitApi));
            return apiObj != null && ((InitApi) apiObj)();
        }

        public static bool GetDeviceAbility(int lUserId, uint dwAbilityType, IntPtr pInBuf, uint dwInLength, IntPtr pOutBuf, uint dwOutLength)
        {
            var apiObj = Invoker.Invoke("NET_DVR_GetDeviceAbility",typeof(GetDeviceAbilityApi));
            return apiObj != null && ((GetDeviceAbilityApi)apiObj)(lUserId, dwAbilityType, pInBuf, dwInLength, pOutBuf, dwOutLength);
        }
        
        public static bool MatrixGetDecChanInfo_V41(int lUserId, uint dwDecChanNum, ref CHCNetSDK.NET_DVR_MATRIX_DEC_CHAN_INFO_V41 lpOuter)
        {
            var obj = Invoker.Invoke("NET_DVR_MatrixGetDecChanInfo_V41", typeof (MatrixGetDecChanInfoV41Api));
            return obj != null && ((MatrixGetDecChanInfoV41Api)obj)(lUserId, dwDecChanNum, ref lpOuter);
        }

        public static bool MatrixSetDecChanInfo_V41(int lUserId, uint dwDecChanNum, ref CHCNetSDK.NET_DVR_PU_STREAM_CFG_V41 lpOuter)
        {
            // This Set wrapper binds the export named NET_DVR_MatrixStartDynamic_V41, passing a
            // stream configuration for the given decoding channel.
            var obj = Invoker.Invoke("NET_DVR_MatrixStartDynamic_V41", typeof (MatrixSetDecChanInfoV41Api));
            return obj != null && ((MatrixSetDecChanInfoV41Api)obj)(lUserId, dwDecChanNum, ref lpOuter);
        }

        public static UInt32 GetLastError()
        {
            var apiObj = Invoker.Invoke("NET_DVR_GetLastError", typeof (GetLastErrorApi));
            if (apiObj != null)
            {
                return ((GetLastErrorApi) apiObj)();
            }
            // When the library is unavailable, the method reports 1 as the error code instead of
            // asking the native side.
            return 1;
        } 

        public static bool GetDisplayCfg_V41Api(int lUserId, uint dwDispChanNum, ref CHCNetSDK.NET_DVR_MATRIX_VOUTCFG lpDisplayCfg)
        {
            var obj = Invoker.Invoke("NET_DVR_MatrixGetDisplayCfg_V41", typeof(MatrixGetDisplayCfgV41Api));
            return obj != null && ((MatrixGetDisplayCfgV41Api)obj)(lUserId, dwDispChanNum, ref lpDisplayCfg);
        }

        public static bool SetDisplayCfg_V41Api(int lUserId, uint dwDispChanNum, ref CHCNetSDK.NET_DVR_MATRIX_VOUTCFG lpDisplayCfg)
        {
            var obj = Invoker.Invoke("NET_DVR_MatrixSetDisplayCfg_V41", typeof (MatrixSetDisplayCfgV41Api));
            return obj != null && ((MatrixSetDisplayCfgV41Api)obj)(lUserId, dwDispChanNum, ref lpDisplayCfg);
        }

        public static bool GetDeviceStatus(int lUserId, ref CHCNetSDK.NET_DVR_DECODER_WORK_STATUS lpStatusCfg)
        {
            var obj = Invoker.Invoke("NET_DVR_MatrixGetDeviceStatus", typeof (MatrixGetDeviceStatusApi));
            return obj != null && ((MatrixGetDeviceStatusApi) obj)(lUserId, ref lpStatusCfg);
        }
        
        public static bool SetDecoderNetworkConfig(int lUserId, IntPtr pBuf, int dwSize)
        {
            var obj = Invoker.Invoke("NET_DVR_SetDVRConfig", typeof (NET_DVR_SetDVRConfigApi));
            if (obj != null)
            {
                // The command code and a channel of -1 are fixed here, and only the caller's
                // buffer and size vary. dwSize is cast from int to uint without a check, so a
                // negative size such as -1 arrives as 4294967295.
                const uint NET_DVR_SET_DECODER_NET_ABILITY = 1001;
                return ((NET_DVR_SetDVRConfigApi) obj)(lUserId, NET_DVR_SET_DECODER_NET_ABILITY, -1, pBuf, (uint) dwSize);
            }
            return false;
        }

        public static bool GetDecoderNetworkConfig(int lUserId, IntPtr pBuf, uint dwSize, ref uint dwReturn)
        {
            var obj = Invoker.Invoke("NET_DVR_GetDVRConfig", typeof(NET_DVR_GetDVRConfigApi));
            if (obj != null)
            {
                const uint NET_DVR_GET_DECODER_NET_ABILITY = 1000;
                // dwReturn is passed by ref so the native call can report back through it. pBuf
                // must point to at least dwSize bytes that the caller has allocated.
                return ((NET_DVR_GetDVRConfigApi)obj)(lUserId, NET_DVR_GET_DECODER_NET_ABILITY, -1, pBuf, dwSize, ref dwReturn);
            }
            return false;
        }
        
        public static bool GetDecoderConfig(int lUserId, IntPtr pBuf, uint dwSize, ref uint dwReturn)
        {
            var obj = Invoker.Invoke("NET_DVR_GetDVRConfig", typeof(NET_DVR_GetDVRConfigApi));
            if (obj != null)
            {
                // This is the same call as GetDecoderNetworkConfig with a different command
                // constant, so pBuf must hold the structure that this command expects.
                const UInt32 NET_DVR_GET_CYCLE_DECODER = 1100;
                return ((NET_DVR_GetDVRConfigApi)obj)(lUserId, NET_DVR_GET_CYCLE_DECODER, -1, pBuf, dwSize, ref dwReturn);
            }
            return false;
        }
        
        public static bool SetDecoderConfig(int lUserId, IntPtr pBuf, int dwSize)
        {
            var obj = Invoker.Invoke("NET_DVR_SetDVRConfig", typeof (NET_DVR_SetDVRConfigApi));
            if (obj != null)
            {
                // Mirrors SetDecoderNetworkConfig with the cycle-decoder command constant,
                // including the int-to-uint size cast.
                const UInt32 NET_DVR_SET_CYCLE_DECODER = 1101;
                return ((NET_DVR_SetDVRConfigApi) obj)(lUserId, NET_DVR_SET_CYCLE_DECODER, -1, pBuf, (uint) dwSize);
            }
            return false;
        }

        public static bool CaptureJPGImage(int lUserId, ushort wPicQuality, ushort wPicSize, string sFileName)
        {
            NET_DVR_JPEGPARA lpJpegPara;

            // Both fields are assigned before the struct is passed by ref, because C# requires a
            // local struct to be fully assigned first.
            lpJpegPara.wPicQuality = wPicQuality;
            lpJpegPara.wPicSize = wPicSize;

            // The capture always targets channel 1. lUserId selects the session, and sFileName is
            // passed through unchanged.
            Int32 m_lChannel = 1;
            var obj = Invoker.Invoke("NET_DVR_CaptureJPEGPicture", typeof (NET_DVR_CaptureJPEGPictureApi));
            return obj != null && ((NET_DVR_CaptureJPEGPictureApi) obj)(lUserId, m_lChannel, ref lpJpegPara, sFileName);
        }
    }
}
