/*
 * Wraps the device network SDK to keep one login session per instance against a video decoder and
 * to read and write its configuration. A caller logs in with VerifyLoginInfo, which initialises
 * the SDK on demand and stores the session handle that every later DllHelper call passes;
 * SdkRelease ends that session. LoadDecoderProfile reads the decoder's capability structure first
 * and uses it to fill a DecoderProfile with display outputs, camera channel sources, the active
 * output and the device name. SaveDecoderProfile writes such a profile back in a fixed order.
 * Network settings and the device name are changed by reading the device's structure, editing a
 * few fields and writing it back. Failed SDK calls store their error code in the instance, where
 * GetLastErrorCode reads it.
 */
using System;
using CHCNetSDKNS;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Linq;

namespace DecoderLib
{
    /// <summary>
    /// The constructor is private, so the two static fields are the only instances. Each keeps its
    /// own session handle, init flag and error state, so Instance and CameraInstance can hold
    /// separate logins at the same time.
    /// </summary>
    public class SdkHelper
    {
        #region 成员变量

        /// <summary>
        /// Created and installed in the constructor and uninstalled in the finalizer, so its
        /// lifetime follows this instance.
        /// </summary>
        private readonly HikNetDependenceInstaller _dependenceInstaller;
        /// <summary>
        /// Session handle from the login, where -1 means no session. Every device call passes it,
        /// so a call made before a successful login goes out with -1.
        /// </summary>
        private int _lUserID = -1;
        /// <summary>
        /// True once DllHelper.Init has succeeded for this instance. A failed init leaves it false,
        /// so the next SdkInit tries again.
        /// </summary>
        private bool _bInited;
        /// <summary>
        /// Holds the DllHelper.GetLastError code from the latest failure, or from the latest
        /// CaptureJPG call whatever its outcome. It stays until the next such call overwrites it or
        /// SdkRelease sets it to 0.
        /// </summary>
        private uint _iLastErr;
        /// <summary>
        /// Message text built from the code for the log line; SdkRelease resets it to empty.
        /// </summary>
        private string _sLastErrMessage;

        #endregion

        #region 实例

        /// <summary>
        /// Static fields initialise in textual order, so both instances are constructed before
        /// Logger below is assigned; the constructor must therefore not log.
        /// </summary>
        public static readonly SdkHelper Instance = new SdkHelper();
        public static readonly SdkHelper CameraInstance = new SdkHelper();
        #endregion

        /// <summary>
        /// Each instance installs the dependencies as soon as it is created, so both install during
        /// type initialisation. SDK init itself waits until the first login or save.
        /// </summary>
        private SdkHelper()
        {
            _dependenceInstaller = new HikNetDependenceInstaller();
            _dependenceInstaller.Install();
        }

        /// <summary>
        /// The session is released before the dependencies are uninstalled, so logout and cleanup
        /// still run while the SDK's dependencies are in place.
        /// </summary>
        ~SdkHelper()
        {
            SdkRelease();
            _dependenceInstaller.Uninstall();

        }

        /// <summary>
        /// Once Init has succeeded, this returns true without calling it again.
        /// </summary>
        private bool SdkInit()
        {
            if(!_bInited)
                _bInited = DllHelper.Init();

            return _bInited;
        }

        /// <summary>
        /// Resets the handle to -1 so IsLogged reports false. The SDK is cleaned up only when this
        /// instance initialised it, so the other instance's session stays; _bInited is cleared,
        /// so the next login initialises the SDK again.
        /// </summary>
        public void SdkRelease()
        {
            // Logout is called whatever the handle holds, and before Cleanup, so the session ends
            // while the SDK is still initialised.
            CHCNetSDK.NET_DVR_Logout(_lUserID);
            if (_bInited)
                CHCNetSDK.NET_DVR_Cleanup();

            _lUserID = -1;
            _bInited = false;
            _iLastErr = 0;
            _sLastErrMessage = string.Empty;
            Logger.Info("SdkRelease()");
        }

        /// <summary>
        /// Only the stored handle decides this. Nothing but VerifyLoginInfo and SdkRelease changes
        /// it, so it reports true until SdkRelease runs.
        /// </summary>
        public bool IsLogged()
        {
            return _lUserID > -1;
        }

        private static readonly Melbeno.Log.ILogger Logger = Melbeno.Log.LogService.GetLogger();

        /// <summary>
        /// Returns true at once when a session already exists, without comparing the arguments to
        /// it, so moving to another device needs SdkRelease first. Otherwise it initialises the SDK
        /// and logs in. On failure the handle stays -1 and the error code is stored.
        /// </summary>
        public bool VerifyLoginInfo(string ip, int port, string username, string psd)
        {
            if (IsLogged())
                return true;

            if (!SdkInit())
                return false;

            // Receives the device details from the login; they are not kept after this method
            // returns.
            CHCNetSDK.NET_DVR_DEVICEINFO_V30 deviceInfo = new CHCNetSDK.NET_DVR_DEVICEINFO_V30();

            _lUserID = DllHelper.Login(ip, port, username, psd, ref deviceInfo);
            if (_lUserID == -1)
            {
                _iLastErr = DllHelper.GetLastError();
                _sLastErrMessage = "NET_DVR_Login_V30 failed, error code= " + _iLastErr;
                Logger.Info(_sLastErrMessage);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns 0 before any failure and after SdkRelease; otherwise returns the latest stored
        /// code.
        /// </summary>
        public uint GetLastErrorCode()
        {
            return _iLastErr;
        }


        /// <summary>
        /// Adds one DisplayChannelConfig for each VGA output in the ability struct, with keys
        /// counted up from byStartChan. For example, byStartChan 1 and byChanNums 2 give keys 1 and
        /// 2, named K and K2, where K is the VGA key string. Each entry then gets its supported
        /// resolutions and the device's current settings before it is stored.
        /// </summary>
        private void LoadVgaConfig(ref DecoderProfile decoderInfo, CHCNetSDK.NET_DVR_MATRIX_ABILITY_V41 struDecAbility)
        {
            for (int i = 0; i < struDecAbility.struVgaInfo.byChanNums; i++)
            {
                string channelName;
                // Only the first output uses the bare key string; the rest get the suffix i + 1,
                // so numbering of suffixed names starts at 2.
                if (i == 0)
                    channelName = string.Format("{0}",
                        DisplayChannelConvert.ToKeyString(DisplayChannelType.VGA));
                else
                    channelName = string.Format("{0}{1}", DisplayChannelConvert.ToKeyString(DisplayChannelType.VGA),
                        i + 1);

                DisplayChannelConfig vga =
                    new DisplayChannelConfig
                    {
                        ChannelKey = (uint)(struDecAbility.struVgaInfo.byStartChan + i),
                        ChannelName = channelName,
                        Type = (DisplayChannelType.VGA)
                    };

                // Scans all 32 slots of dwSupportResolution. The Contains check keeps each
                // resolution string once, in first-seen order.
                for (int j = 0; j < 32; j++)
                {
                    string resolution =
                        General.GetResolutionString(struDecAbility.struVgaInfo.dwSupportResolution[j]);
                    if (!vga.SupportedResolutions.Contains(resolution))
                    {
                        vga.SupportedResolutions.Add(resolution);
                    }
                }

                // Runs before Add so the stored entry carries the current resolution, layout and
                // format. If the read fails, the entry is still added with those fields as
                // constructed.
                LoadVideoConfig(ref vga);
                decoderInfo.DisplayChannelConfigs.Add(vga.ChannelKey, vga);
            }
        }

        /// <summary>
        /// Same steps as LoadVgaConfig, for the DVI outputs in struDviInfo, named from the DVI key
        /// string.
        /// </summary>
        private void LoadDviConfig(ref DecoderProfile decoderInfo, CHCNetSDK.NET_DVR_MATRIX_ABILITY_V41 struDecAbility)
        {
            for (int i = 0; i < struDecAbility.struDviInfo.byChanNums; i++)
            {
                string channelName;
                if (i == 0)
                    channelName = string.Format("{0}",
                        DisplayChannelConvert.ToKeyString(DisplayChannelType.DVI));
                else
                    channelName = string.Format("{0}{1}", DisplayChannelConvert.ToKeyString(DisplayChannelType.DVI),
                        i + 1);

                DisplayChannelConfig dvi =
                    new DisplayChannelConfig
                    {
                        ChannelKey = (uint)(struDecAbility.struDviInfo.byStartChan + i),
                        ChannelName = channelName,
                        Type = (DisplayChannelType.DVI)
                    };
                for (int j = 0; j < 32; j++)
                {
                    string resolution =
                        General.GetResolutionString(struDecAbility.struDviInfo.dwSupportResolution[j]);
                    if (!dvi.SupportedResolutions.Contains(resolution))
                    {
                        dvi.SupportedResolutions.Add(resolution);
                    }
                }
                LoadVideoConfig(ref dvi);
                decoderInfo.DisplayChannelConfigs.Add(dvi.ChannelKey, dvi);
            }
        }

        /// <summary>
        /// Copies the output's current resolution (as a string), window mode and video format into
        /// config. On a failed read it logs and returns with config unchanged; the failure then
        /// shows only through GetLastErrorCode.
        /// </summary>
        private void LoadVideoConfig(ref DisplayChannelConfig config)
        {
            CHCNetSDK.NET_DVR_MATRIX_VOUTCFG struVoutCfg = new CHCNetSDK.NET_DVR_MATRIX_VOUTCFG();

            if (!DllHelper.GetDisplayCfg_V41Api(_lUserID, config.ChannelKey, ref struVoutCfg))
            {
                _iLastErr = DllHelper.GetLastError();
                _sLastErrMessage = "GetDisplayCfg_V41Api failed, error code= " + _iLastErr;
                Logger.Info(_sLastErrMessage);
                return;
            }

            config.Resolution = General.GetResolutionString(struVoutCfg.dwResolution);
            config.LayoutMode = struVoutCfg.dwWindowMode;
            config.VideoFormat = struVoutCfg.byVideoFormat;
        }

        /// <summary>
        /// Same steps as LoadVgaConfig, for the BNC outputs in struBncInfo.
        /// </summary>
        private void LoadBncConfig(ref DecoderProfile decoderInfo, CHCNetSDK.NET_DVR_MATRIX_ABILITY_V41 struDecAbility)
        {
            for (int i = 0; i < struDecAbility.struBncInfo.byChanNums; i++)
            {
                string channelName;
                if (i == 0)
                    channelName = string.Format("{0}",
                        DisplayChannelConvert.ToKeyString(DisplayChannelType.BNC));
                else
                    channelName = string.Format("{0}{1}", DisplayChannelConvert.ToKeyString(DisplayChannelType.BNC),
                        i + 1);

                DisplayChannelConfig bnc =
                    new DisplayChannelConfig
                    {
                        ChannelKey = (uint)(struDecAbility.struBncInfo.byStartChan + i),
                        ChannelName = channelName,
                        Type = (DisplayChannelType.BNC)
                    };
                for (int j = 0; j < 32; j++)
                {
                    string resolution =
                        General.GetResolutionString(struDecAbility.struBncInfo.dwSupportResolution[j]);
                    if (!bnc.SupportedResolutions.Contains(resolution))
                    {
                        bnc.SupportedResolutions.Add(resolution);
                    }
                }

                LoadVideoConfig(ref bnc);
                decoderInfo.DisplayChannelConfigs.Add(bnc.ChannelKey, bnc);
            }
        }

        /// <summary>
        /// Same steps as LoadVgaConfig, for the HDMI outputs in struHdmiInfo.
        /// </summary>
        private void LoadHdmiConfig(ref DecoderProfile decoderInfo, CHCNetSDK.NET_DVR_MATRIX_ABILITY_V41 struDecAbility)
        {
            for (int i = 0; i < struDecAbility.struHdmiInfo.byChanNums; i++)
            {
                string channelName;
                if (i == 0)
                    channelName = string.Format("{0}", DisplayChannelConvert.ToKeyString(DisplayChannelType.HDMI));
                else
                    channelName = string.Format("{0}{1}", DisplayChannelConvert.ToKeyString(DisplayChannelType.HDMI),
                        i + 1);

                DisplayChannelConfig hdmi =
                    new DisplayChannelConfig
                    {
                        ChannelKey = (uint)(struDecAbility.struHdmiInfo.byStartChan + i),
                        ChannelName = channelName,
                        Type = (DisplayChannelType.HDMI)
                    };
                for (int j = 0; j < 32; j++)
                {
                    string resolution =
                        General.GetResolutionString(struDecAbility.struHdmiInfo.dwSupportResolution[j]);
                    if (!hdmi.SupportedResolutions.Contains(resolution))
                    {
                        hdmi.SupportedResolutions.Add(resolution);
                    }
                }
                LoadVideoConfig(ref hdmi);
                decoderInfo.DisplayChannelConfigs.Add(hdmi.ChannelKey, hdmi);
            }
        }

        /// <summary>
        /// Returns null only when the ability query fails. A failed status, channel or name read
        /// still yields a profile, with those parts missing or left at their defaults. The ability
        /// struct is read first because every later loader takes its counts and channel ranges from
        /// it.
        /// </summary>
        public DecoderProfile LoadDecoderProfile()
        {
            DecoderProfile decoder = new DecoderProfile();

            CHCNetSDK.NET_DVR_MATRIX_ABILITY_V41 struDecAbility =
                new CHCNetSDK.NET_DVR_MATRIX_ABILITY_V41();
            // An empty struct is marshalled into unmanaged memory of its exact size, passed to the
            // SDK as the output buffer and then copied back. The buffer is freed on both the
            // failure and the success path.
            uint size = (uint)Marshal.SizeOf(struDecAbility);
            IntPtr buffer = Marshal.AllocHGlobal((int)size);
            Marshal.StructureToPtr(struDecAbility, buffer, false);
            if (!DllHelper.GetDeviceAbility(_lUserID, 608u,
                IntPtr.Zero, 0, buffer, size))
            {
                _iLastErr = DllHelper.GetLastError();
                _sLastErrMessage = "Get MATRIXDECODER_ABILITY_V41 failed, error code= " + _iLastErr;
                Logger.Info(_sLastErrMessage);
                Marshal.FreeHGlobal(buffer);
                return null;
            }

            struDecAbility =
                (CHCNetSDK.NET_DVR_MATRIX_ABILITY_V41)Marshal.PtrToStructure(buffer,
                    typeof(CHCNetSDK.NET_DVR_MATRIX_ABILITY_V41));
            Marshal.FreeHGlobal(buffer);

            // Number of decoding channels; LoadChannelDisplayInfo uses this same count to walk
            // channels 1 to n.
            decoder.ChannelNumber = struDecAbility.byDecChanNums;

            CHCNetSDK.NET_DVR_DECODER_WORK_STATUS allStatus =
                new CHCNetSDK.NET_DVR_DECODER_WORK_STATUS();
            // A failed status read is logged but does not stop the load; ActiveDisplayChannel then
            // keeps its default value.
            if (!DllHelper.GetDeviceStatus(_lUserID, ref allStatus))
            {
                _iLastErr = DllHelper.GetLastError();
                _sLastErrMessage = "GetDeviceStatus failed, error code= " + _iLastErr;
                Logger.Info(_sLastErrMessage);
            }
            else
            {
                ParseActiveDisplayChannel(ref decoder, allStatus);
            }

            // A nonzero value at index 7 of the first display-mode entry sets Support1X2Mode;
            // otherwise the flag stays as constructed.
            if (struDecAbility.struDispMode[0].byDispMode[7] > 0)
                decoder.Support1X2Mode = true;

            // The four loaders add into one DisplayChannelConfigs collection keyed by ChannelKey,
            // in the order VGA, DVI, BNC, HDMI.
            LoadVgaConfig(ref decoder, struDecAbility);
            LoadDviConfig(ref decoder, struDecAbility);
            LoadBncConfig(ref decoder, struDecAbility);
            LoadHdmiConfig(ref decoder, struDecAbility);
            LoadChannelDisplayInfo(ref decoder, struDecAbility);
            decoder.DeviceName = LoadDecoderName();
            return decoder;
        }


        /// <summary>
        /// Returns the name bytes decoded as UTF-8, with trailing zero characters trimmed. For
        /// example, "Lobby" followed by 27 zero bytes gives "Lobby". Returns an empty string when
        /// the read fails.
        /// </summary>
        private string LoadDecoderName()
        {
            uint dwReturned = 0;
            CHCNetSDK.NET_DVR_DEVICECFG_V40 devicecfg =
                new CHCNetSDK.NET_DVR_DEVICECFG_V40();
            var iSize = Marshal.SizeOf(devicecfg);
            var pBuffer = Marshal.AllocHGlobal(iSize);
            if (!DllHelper.GetDecoderConfig(_lUserID, pBuffer, (uint)iSize, ref dwReturned))
            {
                _iLastErr = DllHelper.GetLastError();
                _sLastErrMessage = "LoadDecoderName failed, error code= " + _iLastErr;
                Logger.Info(_sLastErrMessage);
                Marshal.FreeHGlobal(pBuffer);
                return string.Empty;
            }

            devicecfg =
                (CHCNetSDK.NET_DVR_DEVICECFG_V40)Marshal.PtrToStructure(pBuffer,
                    typeof(CHCNetSDK.NET_DVR_DEVICECFG_V40));
            Marshal.FreeHGlobal(pBuffer);
            return Encoding.GetEncoding("utf-8").GetString(devicecfg.sDVRName).TrimEnd('\0');
        }

        /// <summary>
        /// Fetches the full device configuration first, so that writing it back changes only the
        /// name.
        /// </summary>
        private bool SaveDecoderName(DecoderProfile profile)
        {
            uint dwReturned = 0;
            CHCNetSDK.NET_DVR_DEVICECFG_V40 devicecfg =
                new CHCNetSDK.NET_DVR_DEVICECFG_V40();
            var iSize = Marshal.SizeOf(devicecfg);
            var pBuffer = Marshal.AllocHGlobal(iSize);
            if (!DllHelper.GetDecoderConfig(_lUserID, pBuffer, (uint)iSize, ref dwReturned))
            {
                _iLastErr = DllHelper.GetLastError();
                _sLastErrMessage = "GetDecoderConfig failed, error code= " + _iLastErr;
                Logger.Info(_sLastErrMessage);
                Marshal.FreeHGlobal(pBuffer);
                return false;
            }

            devicecfg =
                (CHCNetSDK.NET_DVR_DEVICECFG_V40)Marshal.PtrToStructure(pBuffer,
                    typeof(CHCNetSDK.NET_DVR_DEVICECFG_V40));
            Marshal.FreeHGlobal(pBuffer);

            // The name is encoded as UTF-8 into a new zero-filled 32-byte array. Bytes past 32 are
            // dropped, so a 40-byte name keeps its first 32. A shorter name leaves zero padding,
            // which LoadDecoderName trims. A null DeviceName makes GetBytes throw
            // ArgumentNullException.
            byte[] bytes = Encoding.GetEncoding("utf-8").GetBytes(profile.DeviceName);
            devicecfg.sDVRName = new byte[32];
            Array.Copy(bytes, devicecfg.sDVRName, Math.Min(bytes.Length, devicecfg.sDVRName.Length));
            // A second buffer is sized and filled from the edited struct, then freed whether or
            // not the write succeeds.
            iSize = Marshal.SizeOf(devicecfg);
            pBuffer = Marshal.AllocHGlobal(iSize);
            Marshal.StructureToPtr(devicecfg, pBuffer, false);//将数据拷贝到内存中
            if (!DllHelper.SetDecoderConfig(_lUserID, pBuffer, iSize))
            {
                _iLastErr = DllHelper.GetLastError();
                _sLastErrMessage = "SetDecoderConfig failed, error code= " + _iLastErr;
                Logger.Info(_sLastErrMessage);
                Marshal.FreeHGlobal(pBuffer);
                return false;
            }

            Marshal.FreeHGlobal(pBuffer);
            return true;
        }

        /// <summary>
        /// Takes the first output whose byDispStatus is 1 and casts its byBVGA byte to
        /// DisplayChannelType. Any later active outputs are ignored, and if none is active the
        /// profile is left unchanged.
        /// </summary>
        private void ParseActiveDisplayChannel(ref DecoderProfile decoderInfo,
            CHCNetSDK.NET_DVR_DECODER_WORK_STATUS allStatus)
        {
            for (int i = 0; i < allStatus.struDispChanStatus.Length; i++)
            {
                if (allStatus.struDispChanStatus[i].byDispStatus == 1)
                {
                    decoderInfo.ActiveDisplayChannel = (DisplayChannelType)allStatus.struDispChanStatus[i].byBVGA;
                    return;
                }
            }
        }

        /// <summary>
        /// Writes the display outputs, then the camera channels, then the name. The &amp;&amp;
        /// operator stops at the first false result, so later parts are skipped while earlier
        /// writes stay on the device.
        /// </summary>
        public bool SaveDecoderProfile(DecoderProfile profile)
        {
            SdkInit();

            return SaveDisplayChannelConfig(profile) && SaveCameraChannelConfig(profile) && SaveDecoderName(profile);
        }

        /// <summary>
        /// Sends only the entries marked IsDirty. All stops at the first failed save and returns
        /// true when nothing is dirty. IsDirty is not cleared here.
        /// </summary>
        public bool SaveCameraChannelConfig(DecoderProfile profile)
        {
            return profile.CameraChannelConfigs
                .Where(config => config.Value.IsDirty)
                .All(config => SaveCameraChannelConfig(profile, config.Value));
        }

        /// <summary>
        /// Makes two passes over all outputs, each reading the current settings first. Pass one
        /// writes every output whose Type differs from ActiveDisplayChannel, with resolution and
        /// video format set to 0. Pass two writes only outputs of the active type, using the
        /// profile's layout, resolution and format. For example, with VGA and HDMI outputs and HDMI
        /// active, VGA is written with zeros first, then HDMI with its values. Any failed read or
        /// write returns false at once, leaving earlier writes in place.
        /// </summary>
        private bool SaveDisplayChannelConfig(DecoderProfile profile)
        {
            foreach (var config in profile.DisplayChannelConfigs.Values)
            {
                CHCNetSDK.NET_DVR_MATRIX_VOUTCFG voutCfg = new CHCNetSDK.NET_DVR_MATRIX_VOUTCFG();
                if (DllHelper.GetDisplayCfg_V41Api(_lUserID, config.ChannelKey, ref voutCfg))
                {
                    // Sets join entries 0 to 35 to decoding channels 1 to 36, so entry idx binds
                    // channel idx + 1.
                    for (byte idx = 0; idx < 36; idx++)
                        voutCfg.byJoinDecChan[idx] = (byte)(idx + 1);

                    // Outputs of the active type are left for the second pass.
                    if (profile.ActiveDisplayChannel == config.Type)
                        continue;

                    voutCfg.dwResolution = 0;
                    voutCfg.byVideoFormat = 0;
                    if (!DllHelper.SetDisplayCfg_V41Api(_lUserID, config.ChannelKey, ref voutCfg))
                    {
                        _iLastErr = DllHelper.GetLastError();
                        _sLastErrMessage = "SetDisplayCfg_V41Api failed, error code= " + _iLastErr;
                        Logger.Info(_sLastErrMessage);
                        return false;
                    }
                }
                else
                {
                    _iLastErr = DllHelper.GetLastError();
                    _sLastErrMessage = "GetDisplayCfg_V41Api failed, error code= " + _iLastErr;
                    Logger.Info(_sLastErrMessage);
                    return false;
                }
            }

            foreach (var config in profile.DisplayChannelConfigs.Values)
            {
                CHCNetSDK.NET_DVR_MATRIX_VOUTCFG voutCfg = new CHCNetSDK.NET_DVR_MATRIX_VOUTCFG();
                if (DllHelper.GetDisplayCfg_V41Api(_lUserID, config.ChannelKey, ref voutCfg))
                {
                    // These settings are filled for every output, but only outputs of the active
                    // type are written below.
                    voutCfg.dwWindowMode = config.LayoutMode;
                    voutCfg.dwResolution = General.GetResolutionValue(config.Resolution);
                    voutCfg.byVideoFormat = config.VideoFormat;
                    for (byte idx = 0; idx < 36; idx++)
                        voutCfg.byJoinDecChan[idx] = (byte)(idx + 1);

                    if (profile.ActiveDisplayChannel != config.Type)
                        continue;

                    if (!DllHelper.SetDisplayCfg_V41Api(_lUserID, config.ChannelKey, ref voutCfg))
                    {
                        _iLastErr = DllHelper.GetLastError();
                        _sLastErrMessage = "SetDisplayCfg_V41Api failed, error code= " + _iLastErr;
                        Logger.Info(_sLastErrMessage);
                        return false;
                    }
                }
                else
                {
                    _iLastErr = DllHelper.GetLastError();
                    _sLastErrMessage = "GetDisplayCfg_V41Api failed, error code= " + _iLastErr;
                    Logger.Info(_sLastErrMessage);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Replaces CameraChannelConfigs with a new dictionary and loads channels 1 to
        /// byDecChanNums inclusive. A count of 4 asks for channels 1, 2, 3 and 4; a count of 0
        /// leaves the dictionary empty. A channel whose read fails, or whose stream mode the
        /// factory does not handle, is left out.
        /// </summary>
        public void LoadChannelDisplayInfo(ref DecoderProfile profile, CHCNetSDK.NET_DVR_MATRIX_ABILITY_V41 struDecAbility)
        {
            profile.CameraChannelConfigs = new Dictionary<uint, CameraChannelConfigBase>();
            for (uint index = 1; index <= struDecAbility.byDecChanNums; index++)
            {
                LoadChannelDisplayInfo(index, ref profile);
            }
        }

        /// <summary>
        /// Stores GetLastError after every capture, success or not, so GetLastErrorCode reflects
        /// this call; the message text is not updated.
        /// </summary>
        public bool CaptureJPG(ushort wQuality, ushort wResolution, string sFileName)
        {
            var res = DllHelper.CaptureJPGImage(_lUserID, wQuality, wResolution, sFileName);
            _iLastErr = DllHelper.GetLastError();
            return res;
        }

        /// <summary>
        /// Builds the stream structure for one decoding channel from its config and sends it with
        /// MatrixSetDecChanInfo_V41. The mode comes from StreamMode(), and the config is cast to
        /// the IP or URL subtype to match. A config whose mode disagrees with its type throws
        /// InvalidCastException. With any other mode, the union is sent as constructed.
        /// </summary>
        public bool SaveCameraChannelConfig(DecoderProfile profile, CameraChannelConfigBase cameraChannelConfig)
        {
            CHCNetSDK.NET_DVR_PU_STREAM_CFG_V41 uStreamCfgV41 =
                new CHCNetSDK.NET_DVR_PU_STREAM_CFG_V41();
            // dwSize carries the marshalled size of the whole struct.
            uStreamCfgV41.dwSize = (uint)Marshal.SizeOf(uStreamCfgV41);
            uStreamCfgV41.byStreamMode = (byte)cameraChannelConfig.StreamMode();

            if (uStreamCfgV41.byStreamMode == (byte)StreamModeType.IP)
            {
                CameraChannelConfigIpMode ipMode = (CameraChannelConfigIpMode)cameraChannelConfig;
                CHCNetSDK.NET_DVR_DEC_STREAM_DEV_EX struStreamMode =
                    new CHCNetSDK.NET_DVR_DEC_STREAM_DEV_EX();
                // byChanType is set to 0 just above, so the channel number is always parsed.
                // uint.Parse throws on null, or on text that is not a non-negative whole number in
                // range.
                struStreamMode.struDevChanInfo.byChanType = (byte)0;
                if (struStreamMode.struDevChanInfo.byChanType != 2)
                {
                    struStreamMode.struDevChanInfo.dwChannel =
                        uint.Parse(ipMode.ChannelNumberInCamera);
                }
                struStreamMode.struDevChanInfo.byAddress = ipMode.IpAddress;
                struStreamMode.struDevChanInfo.wDVRPort = (ushort)ipMode.Port;
                struStreamMode.struDevChanInfo.byTransProtocol = (byte)0;
                struStreamMode.struDevChanInfo.byTransMode = (byte)0;
                struStreamMode.struDevChanInfo.byFactoryType = (byte)0;
                struStreamMode.struDevChanInfo.sUserName = ipMode.Username;
                struStreamMode.struDevChanInfo.sPassword = ipMode.Password;
                struStreamMode.struStreamMediaSvrCfg.byValid = (byte)0;

                // The device struct is written into unmanaged memory sized to the union, then read
                // back as the union type, which places its bytes in uDecStreamMode. The buffer is
                // freed straight after.
                IntPtr ptrStream = Marshal.AllocHGlobal(
                    Marshal.SizeOf(uStreamCfgV41.uDecStreamMode));
                Marshal.StructureToPtr(struStreamMode, ptrStream, false);

                uStreamCfgV41.uDecStreamMode =
                    (CHCNetSDK.NET_DVR_DEC_STREAM_MODE)Marshal.PtrToStructure(ptrStream,
                        typeof(CHCNetSDK.NET_DVR_DEC_STREAM_MODE));

                Marshal.FreeHGlobal(ptrStream);
            }

            if (uStreamCfgV41.byStreamMode == (byte)StreamModeType.URL)
            {
                CameraChannelConfigUrlMode urlMode = (CameraChannelConfigUrlMode)cameraChannelConfig;
                CHCNetSDK.NET_DVR_PU_STREAM_URL struPlayUrl = new CHCNetSDK.NET_DVR_PU_STREAM_URL();
                struPlayUrl.Init();
                struPlayUrl.byEnable = 1;
                struPlayUrl.strURL = urlMode.Url;
                // Same union packing as the IP branch, with the URL struct as the source.
                IntPtr ptrUrl = Marshal.AllocHGlobal(
                    Marshal.SizeOf(uStreamCfgV41.uDecStreamMode));
                Marshal.StructureToPtr(struPlayUrl, ptrUrl, false);
                uStreamCfgV41.uDecStreamMode =
                    (CHCNetSDK.NET_DVR_DEC_STREAM_MODE)Marshal.PtrToStructure(ptrUrl,
                        typeof(CHCNetSDK.NET_DVR_DEC_STREAM_MODE));
                Marshal.FreeHGlobal(ptrUrl);
            }


            // On failure, nothing further is done for this channel, including the stop step below.
            if (!DllHelper.MatrixSetDecChanInfo_V41(_lUserID, cameraChannelConfig.ChannelNumber, ref uStreamCfgV41))
            {
                _iLastErr = DllHelper.GetLastError();
                _sLastErrMessage = "MatrixSetDecChanInfo_V41 failed, error code= " + _iLastErr;
                Logger.Info(_sLastErrMessage);
                return false;
            }
            if (uStreamCfgV41.byStreamMode == (byte)StreamModeType.IP)
            {
                CameraChannelConfigIpMode ipMode = (CameraChannelConfigIpMode)cameraChannelConfig;
                // 如果要清空IP,需要先停止管理该IP 的动态解码
                if (string.IsNullOrEmpty(ipMode.IpAddress))
                {
                    // Runs only for an IP config whose address is null or empty, and only after
                    // the settings call above has succeeded.
                    if (!DllHelper.MatrixStopDynamic(_lUserID, cameraChannelConfig.ChannelNumber))
                    {
                        _iLastErr = DllHelper.GetLastError();
                        _sLastErrMessage = "MatrixStopDynamic failed, error code= " + _iLastErr;
                        Logger.Info(_sLastErrMessage);
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Reads one decoding channel and asks the factory for a config of the subtype matching
        /// byStreamMode. It fills that config from the union and adds it under channelNumber. A
        /// failed read stores the error without logging, and a null factory result returns early;
        /// either way the channel is missing from the profile.
        /// </summary>
        private void LoadChannelDisplayInfo(uint channelNumber, ref DecoderProfile profile)
        {
            CHCNetSDK.NET_DVR_MATRIX_DEC_CHAN_INFO_V41 uStreamCfgV41 =
                new CHCNetSDK.NET_DVR_MATRIX_DEC_CHAN_INFO_V41();
            if (!DllHelper.MatrixGetDecChanInfo_V41(_lUserID, channelNumber, ref uStreamCfgV41))
            {
                _iLastErr = DllHelper.GetLastError();
                _sLastErrMessage = "NET_DVR_MatrixGetDecChanInfo_V41 failed, error code= " + _iLastErr;
                return;
            }

            CameraChannelConfigBase config = CameraChannelConfigInstanceFactory.GetCameraChannelConfigInstance(uStreamCfgV41.byStreamMode);

            if (config == null)
                return;

            if (config.StreamMode() == StreamModeType.IP)
            {
                CameraChannelConfigIpMode ipMode = (CameraChannelConfigIpMode)config;
                // Reverses the packing used when saving: the union is written to unmanaged memory
                // and read back as the IP device struct.
                IntPtr ptrStream = Marshal.AllocHGlobal(
                    Marshal.SizeOf(uStreamCfgV41.uDecStreamMode));
                Marshal.StructureToPtr(uStreamCfgV41.uDecStreamMode, ptrStream, false);

                CHCNetSDK.NET_DVR_DEC_STREAM_DEV_EX struStreamMode =
                    (CHCNetSDK.NET_DVR_DEC_STREAM_DEV_EX)Marshal.PtrToStructure(ptrStream,
                        typeof(CHCNetSDK.NET_DVR_DEC_STREAM_DEV_EX));
                Marshal.FreeHGlobal(ptrStream);

                // byChanType 2 takes the stream ID text; any other type takes the numeric channel
                // as a decimal string, so dwChannel 3 gives "3".
                ipMode.ChannelNumberInCamera = struStreamMode.struDevChanInfo.byChanType == 2
                    ? struStreamMode.struDevChanInfo.byStreamId
                    : Convert.ToString(struStreamMode.struDevChanInfo.dwChannel);
                ipMode.IpAddress = struStreamMode.struDevChanInfo.byAddress;
                ipMode.Port = struStreamMode.struDevChanInfo.wDVRPort;
                ipMode.Username = struStreamMode.struDevChanInfo.sUserName;
                ipMode.Password = struStreamMode.struDevChanInfo.sPassword;
            }

            if (config.StreamMode() == StreamModeType.URL)
            {
                CameraChannelConfigUrlMode urlMode = (CameraChannelConfigUrlMode)config;

                IntPtr ptrUrl = Marshal.AllocHGlobal(
                    Marshal.SizeOf(uStreamCfgV41.uDecStreamMode));
                Marshal.StructureToPtr(uStreamCfgV41.uDecStreamMode, ptrUrl, false);

                CHCNetSDK.NET_DVR_PU_STREAM_URL struPlayUrl =
                    (CHCNetSDK.NET_DVR_PU_STREAM_URL)Marshal.PtrToStructure(ptrUrl,
                        typeof(CHCNetSDK.NET_DVR_PU_STREAM_URL));
                Marshal.FreeHGlobal(ptrUrl);

                urlMode.Url = struPlayUrl.strURL;
            }

            config.ChannelNumber = channelNumber;

            // CameraChannelConfigs is a fresh Dictionary from the caller, and each channel number
            // is visited once, so this Add never meets a duplicate key.
            profile.CameraChannelConfigs.Add(channelNumber, config);
        }

        /// <summary>
        /// Returns null when the read fails. Only the first Ethernet entry's address and mask, the
        /// gateway and the first DNS server are mapped. UseDhcp is true only when byUseDhcp is
        /// exactly 1.
        /// </summary>
        public DecoderNetworkConfig GetDecoderNetworkSetting()
        {
            uint dwReturned = 0;
            CHCNetSDK.NET_DVR_NETCFG_V30 netCfg =
                new CHCNetSDK.NET_DVR_NETCFG_V30();
            var iSize = Marshal.SizeOf(netCfg);
            var pBuffer = Marshal.AllocHGlobal(iSize);
            Marshal.StructureToPtr(netCfg, pBuffer, false);
            if (!DllHelper.GetDecoderNetworkConfig(_lUserID, pBuffer, (uint)iSize, ref dwReturned))
            {
                _iLastErr = DllHelper.GetLastError();
                _sLastErrMessage = "GetDecoderNetworkConfig failed, error code= " + _iLastErr;
                Logger.Info(_sLastErrMessage);
                Marshal.FreeHGlobal(pBuffer);
                return null;
            }

            netCfg =
                (CHCNetSDK.NET_DVR_NETCFG_V30)Marshal.PtrToStructure(pBuffer,
                    typeof(CHCNetSDK.NET_DVR_NETCFG_V30));
            DecoderNetworkConfig networkProfile = new DecoderNetworkConfig();
            networkProfile.IpV4 = netCfg.struEtherNet[0].struDVRIP.sIpV4;
            networkProfile.Gateway = netCfg.struGatewayIpAddr.sIpV4;
            networkProfile.SubnetIp = netCfg.struEtherNet[0].struDVRIPMask.sIpV4;
            networkProfile.Dns = netCfg.struDnsServer1IpAddr.sIpV4;
            networkProfile.UseDhcp = netCfg.byUseDhcp == 1;
            // The buffer is freed only after PtrToStructure has copied the struct out of it.
            Marshal.FreeHGlobal(pBuffer);
            return networkProfile;
        }

        /// <summary>
        /// Read-modify-write: the current network structure is fetched, so every field except the
        /// first Ethernet address and mask, the gateway, the first DNS server and the DHCP flag
        /// goes back as the device reported it. Returns false if the read fails, in which case
        /// nothing is written, or if the write fails.
        /// </summary>
        public bool SetDecoderNetworkSetting(DecoderNetworkConfig config)
        {
            uint dwReturned = 0;
            CHCNetSDK.NET_DVR_NETCFG_V30 netCfg =
                new CHCNetSDK.NET_DVR_NETCFG_V30();
            var iSize = Marshal.SizeOf(netCfg);
            var pBuffer = Marshal.AllocHGlobal(iSize);
            Marshal.StructureToPtr(netCfg, pBuffer, false);
            if (!DllHelper.GetDecoderNetworkConfig(_lUserID, pBuffer, (uint)iSize, ref dwReturned))
            {
                _iLastErr = DllHelper.GetLastError();
                _sLastErrMessage = "GetDecoderNetworkConfig failed, error code= " + _iLastErr;
                Logger.Info(_sLastErrMessage);
                Marshal.FreeHGlobal(pBuffer);
                return false;
            }

            netCfg =
                (CHCNetSDK.NET_DVR_NETCFG_V30)Marshal.PtrToStructure(pBuffer,
                    typeof(CHCNetSDK.NET_DVR_NETCFG_V30));
            Marshal.FreeHGlobal(pBuffer);

            netCfg.struEtherNet[0].struDVRIP.sIpV4 = config.IpV4;
            netCfg.struGatewayIpAddr.sIpV4 = config.Gateway;
            netCfg.struEtherNet[0].struDVRIPMask.sIpV4 = config.SubnetIp;
            netCfg.struDnsServer1IpAddr.sIpV4 = config.Dns;
            // DHCP becomes 1 or 0, matching the test for exactly 1 in GetDecoderNetworkSetting.
            netCfg.byUseDhcp = config.UseDhcp ? (byte)1 : (byte)0;
            // A new buffer is allocated for the write and freed on both outcomes.
            iSize = Marshal.SizeOf(netCfg);
            pBuffer = Marshal.AllocHGlobal(iSize);
            Marshal.StructureToPtr(netCfg, pBuffer, false);
            if (!DllHelper.SetDecoderNetworkConfig(_lUserID, pBuffer, iSize))
            {
                _iLastErr = DllHelper.GetLastError();
                _sLastErrMessage = "GetDecoderNetworkConfig failed, error code= " + _iLastErr;
                Logger.Info(_sLastErrMessage);
                Marshal.FreeHGlobal(pBuffer);
                return false;
            }
            Marshal.FreeHGlobal(pBuffer);
            return true;
        }
    }
}
