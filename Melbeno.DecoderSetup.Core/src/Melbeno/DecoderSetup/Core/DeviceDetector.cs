/*
 * Turns camera announcements from two UDP detectors into DeviceProfile objects, sorts each one
 * into decoder or camera by model and ID, and posts DecoderFound or CameraFound to the
 * SynchronizationContext captured at construction. The constructor subscribes one handler to each
 * detector. StartDetect starts both detectors, Restart calls RefreshList on both, and StopDetect
 * or Destroy shut them down. Both handlers take the shared _locker, so the classification and Post
 * for one announcement never overlap another's. Subscribers run later, when the context dispatches
 * the posted delegate, not inside the detector callback.
 */
using System;
using System.Linq;
using System.Threading;
using Melbeno.CameraCommon.CameraHelper;
using Melbeno.CameraCommon.CameraHelper.Detect;
using Melbeno.Log;

namespace Melbeno.DecoderSetup.Core
{
    /// <summary>
    /// Wraps the generic UDP detector and the Dorlezo detector, turns their camera events into
    /// DeviceProfile objects and raises DecoderFound or CameraFound on the thread that built this
    /// instance.
    /// </summary>
    public class DeviceDetector : IDisposable
    {
        /// <summary>
        /// Shared by both found handlers, so the decoder/camera classification and the Post for one
        /// device run one at a time even when the two detectors report at once.
        /// </summary>
        private readonly object _locker = new();
        private static readonly ILogger Logger = LogService.GetLogger();

        /// <summary>
        /// Posted for profiles whose model is one of the decoder models checked in the handlers.
        /// DeviceManager attaches its DecoderFound handler here.
        /// </summary>
        public EventHandler<DeviceProfileEventArgs> DecoderFound;

        /// <summary>
        /// Posted for HikCamera/UdpCamera-type devices that pass the ID/model prefix filter in
        /// UdpCamDetector_OnNewCameraFound.
        /// </summary>
        public EventHandler<DeviceProfileEventArgs> CameraFound;

        /// <summary>
        /// Held as ICameraDetector. The Get accessors cast it back to the concrete type to reach
        /// IpCameraFound, SetWindowHandle and RefreshList. The cast cannot yield null because the
        /// field is created with that exact type.
        /// </summary>
        private readonly ICameraDetector _udpCamDetector = new UdpCamDetector();

        private readonly ICameraDetector _udpDorlezoCamDetector = new DorlezoUdpDetector();

        public UdpCamDetector GetUdpCamDetector()
        {
            return _udpCamDetector as UdpCamDetector;
        }

        public DorlezoUdpDetector GetDorlezoUdpDetector()
        {
            return _udpDorlezoCamDetector as DorlezoUdpDetector;
        }

        /// <summary>
        /// Captured from the constructing thread. Each event this class raises is posted here, so
        /// subscribers run where this context dispatches work, which is the building thread for a
        /// UI context.
        /// </summary>
        private readonly SynchronizationContext? _uiSyncContext;

        /// <summary>
        /// Construct on the thread that should receive events. Handlers are attached here, and
        /// detection is started separately by StartDetect.
        /// </summary>
        public DeviceDetector()
        {
            _uiSyncContext = SynchronizationContext.Current; // 获取当前线程的 SynchronizationContext

            GetUdpCamDetector().IpCameraFound += UdpCamDetector_OnNewCameraFound;
            GetDorlezoUdpDetector().IpCameraFound += DorlezoUdpDetector_OnNewCameraFound;
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~DeviceDetector()
        {
            // Finalizer path: tears down both detectors when the instance is collected without a
            // Dispose call.
            Logger.Info("Start");
            Destroy();
            Logger.Info("end");
        }

        public void Dispose()
        {
            Logger.Info("Start");
            Destroy();
            Logger.Info("end");
        }

        /// <summary>
        /// The single teardown routine, reached directly, through Dispose, or through the
        /// finalizer.
        /// </summary>
        public void Destroy()
        {
            Logger.Info("start");
            // Only the generic detector is stopped before being destroyed; the Dorlezo one goes
            // straight to Destroy.
            _udpCamDetector.StopDetect();
            _udpCamDetector.Destroy();
            _udpDorlezoCamDetector.Destroy();
            Logger.Info("end");
        }

        ///<summary>
        /// MAC 地址格式 5c2476f18ac0
        /// </summary>
        public string GetMacAddressWithoutAnyBlankCharacter(string macAddress)
        {
            // Null or empty input yields string.Empty, so this path never stores a null
            // MacAddress. DeviceProfileCollection.HasSameCamera treats an empty MAC as never
            // matching.
            if (string.IsNullOrEmpty(macAddress))
            {
                return string.Empty;
            }

            // Only colon and dash separators are removed. Case and other characters stay as they
            // are, so "5c:24:76:f1:8a:c0" becomes "5c2476f18ac0".
            return macAddress.Replace(":", "").Replace("-", "");
        }

        /// <summary>
        /// Maps a reported type description to a display model by substring match. Null or empty is
        /// returned unchanged, and a description that matches nothing passes through as is.
        /// </summary>
        public static string ConvertDeviceModel(string deviceModel)
        {
            if (string.IsNullOrEmpty(deviceModel))
                return deviceModel;
            // The first match wins, so order matters. "IPN6702HD-6311" is tested before the plain
            // "IPN6702HD" it contains, which means a description containing "IPN6702HD-6311" maps
            // to "VX-2A-B-RIWD", not "VX-2A-B-IWD".
            if (deviceModel.Contains("IPN6702HD-6311"))
                return "VX-2A-B-RIWD";
            if (deviceModel.Contains("IPN352HD"))
                return "VX-2AD3-IWD";
            if (deviceModel.Contains("IPN6702HD"))
                return "VX-2A-B-IWD";
            if (deviceModel.Contains("IPN302HD"))
                return "VX-2A-IMD-X";
            if (deviceModel.Contains("IPT1000MR"))
                return "VX-VTOF-01";
            if (deviceModel.Contains("IPN8102HD"))
                return "VX-1.3MP-PIN1";
            if (deviceModel.Contains("ITS650"))
                return "VX-VT-36";
            return deviceModel;
        }
        /* Dorlezo */
        private void DorlezoUdpDetector_OnNewCameraFound(object sender, CameraEventArgs cameraEventArgs)
        {
            try
            {
                // Announcements without an IPv4 address are dropped before any profile is built. A
                // null CameraProfile or NetworkConfig throws here and lands in the outer catch.
                if (string.IsNullOrWhiteSpace(cameraEventArgs.CameraProfile.NetworkConfig.IpAddressV4))
                {
                    return;
                }
                // Same field mapping as the UDP handler. DeviceTypeString is "VSX-IP" when the
                // reported profile is a HikCamera and "VSX-IP-A" otherwise, which
                // NodeTypeConverter.ToType maps to HikCamera or UdpCamera.
                var deviceProfile = new DeviceProfile()
                {
                    IPv4Address = cameraEventArgs.CameraProfile.NetworkConfig.IpAddressV4,
                    IPv4SubnetMask = cameraEventArgs.CameraProfile.NetworkConfig.SubnetMaskV4,
                    IPv4Gateway = cameraEventArgs.CameraProfile.NetworkConfig.GatewayV4,
                    MacAddress = GetMacAddressWithoutAnyBlankCharacter(cameraEventArgs.CameraProfile.MacAddress),
                    Port = cameraEventArgs.CameraProfile.NetworkConfig.Port,
                    FirmwareVersion = cameraEventArgs.CameraProfile.FirmwareVersion,
                    DefaultUsername = cameraEventArgs.CameraProfile.UserName,
                    DefaultPassword = cameraEventArgs.CameraProfile.Password,
                    DeviceModel = ConvertDeviceModel(cameraEventArgs.CameraProfile.DeviceTypeDescription),
                    DeviceId = cameraEventArgs.CameraProfile.SerialNo,
                    DeviceTypeString = cameraEventArgs.CameraProfile is HikCamera ? "VSX-IP" : "VSX-IP-A",
                    Guid = cameraEventArgs.ItemGuid,
                    IsActivated = cameraEventArgs.CameraProfile.Activated
                };

                lock (_locker)
                {
                    // This detector only yields decoders, and only when the converted model equals
                    // "VH-DECODER-4K" exactly. ConvertDeviceModel leaves that string untouched,
                    // and every other model from this detector is dropped.
                    if (deviceProfile.DeviceModel == "VH-DECODER-4K")
                    {
                        //decoder found 转化逻辑
                        deviceProfile.OldDeviceId = deviceProfile.DeviceId;
                        try
                        {
                            // The full serial is first copied to OldDeviceId, then DeviceId keeps
                            // 9 characters from index 26. A null serial, or one shorter than 35
                            // characters, throws here. The error is logged and the decoder is
                            // still posted, with DeviceId left as the full serial.
                            deviceProfile.DeviceId = deviceProfile.DeviceId.Substring(26, 9);
                        }
                        catch (Exception e)
                        {
                            Logger.Error(e.Message);
                        }


                        if (DecoderFound != null)
                        {
                            // Post queues the invoke and returns at once, so the lock is released
                            // before subscribers run. The delegate reads DecoderFound again at
                            // dispatch time, and the closure carries this announcement's own
                            // profile.
                            _uiSyncContext.Post(_ =>
                            {
                                DecoderFound?.Invoke(this, new DeviceProfileEventArgs(deviceProfile));

                            }, null); // 发布事件到主线程
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure while reading the event args or posting is caught here and logged as
                // a warning, so it does not reach the detector that raised the event.
                Logger.Warn("DeviceDetector DorlezoUdpDetector_OnNewCameraFound" + exception.Message);
            }
        }
        private void UdpCamDetector_OnNewCameraFound(object sender, CameraEventArgs cameraEventArgs)
        {
            try
            {
                // Unlike the Dorlezo path, this one also requires a serial and a type description.
                // That gives the later Substring calls on DeviceId and DeviceModel non-empty
                // strings to work on.
                if (string.IsNullOrWhiteSpace(cameraEventArgs.CameraProfile.NetworkConfig.IpAddressV4)
                    || string.IsNullOrEmpty(cameraEventArgs.CameraProfile.SerialNo)
                    || string.IsNullOrEmpty(cameraEventArgs.CameraProfile.DeviceTypeDescription))
                {
                    return;
                }
                var deviceProfile = new DeviceProfile()
                {
                    IPv4Address = cameraEventArgs.CameraProfile.NetworkConfig.IpAddressV4,
                    IPv4SubnetMask = cameraEventArgs.CameraProfile.NetworkConfig.SubnetMaskV4,
                    IPv4Gateway = cameraEventArgs.CameraProfile.NetworkConfig.GatewayV4,
                    MacAddress = GetMacAddressWithoutAnyBlankCharacter(cameraEventArgs.CameraProfile.MacAddress),
                    Port = cameraEventArgs.CameraProfile.NetworkConfig.Port,
                    FirmwareVersion = cameraEventArgs.CameraProfile.FirmwareVersion,
                    DefaultUsername = cameraEventArgs.CameraProfile.UserName,
                    DefaultPassword = cameraEventArgs.CameraProfile.Password,
                    DeviceModel = ConvertDeviceModel(cameraEventArgs.CameraProfile.DeviceTypeDescription),
                    DeviceId = cameraEventArgs.CameraProfile.SerialNo,
                    DeviceTypeString = cameraEventArgs.CameraProfile is HikCamera ? "VSX-IP" : "VSX-IP-A",
                    Guid = cameraEventArgs.ItemGuid,
                    IsActivated = cameraEventArgs.CameraProfile.Activated
                };

                lock (_locker)
                {
                    // Two models count as decoders here. They get the same OldDeviceId copy,
                    // serial slicing and DecoderFound post as the Dorlezo path.
                    if (deviceProfile.DeviceModel == "DS-6401HDI-T" ||
                        deviceProfile.DeviceModel == "VH-DECODER-1")
                    {
                        //decoder found 转化逻辑
                        deviceProfile.OldDeviceId = deviceProfile.DeviceId;
                        try
                        {
                            // Same 26,9 slice as the Dorlezo path; the serial needs at least 35
                            // characters.
                            deviceProfile.DeviceId = deviceProfile.DeviceId.Substring(26, 9);
                        }
                        catch (Exception e)
                        {
                            Logger.Error(e.Message);
                        }


                        if (DecoderFound != null)
                        {
                            _uiSyncContext.Post(_ =>
                            {
                                DecoderFound?.Invoke(this, new DeviceProfileEventArgs(deviceProfile));

                            }, null); // 发布事件到主线程
                        }
                    }
                    else if (NodeTypeConverter.ToType(deviceProfile.DeviceTypeString) == NodeType.HikCamera ||
                             NodeTypeConverter.ToType(deviceProfile.DeviceTypeString) == NodeType.UdpCamera)
                    {
                        // Every non-decoder reaches this filter, because DeviceTypeString above is
                        // either "VSX-IP" or "VSX-IP-A" and both convert to HikCamera or
                        // UdpCamera. A camera is kept if its upper-cased DeviceId starts with
                        // "VSX", "VX" or "CMC", or its model starts with "VX" or "SN". Otherwise
                        // it returns silently. A two-character ID such as "VX" throws at the first
                        // Substring(0, 3), and that error is logged by the outer catch.
                        if (deviceProfile.DeviceId.ToUpper().Substring(0, 3) != "VSX" &&
                            deviceProfile.DeviceId.ToUpper().Substring(0, 2) != "VX" &&
                            deviceProfile.DeviceId.ToUpper().Substring(0, 3) != "CMC" &&
                            deviceProfile.DeviceModel.ToUpper().Substring(0, 2) != "VX" &&
                            deviceProfile.DeviceModel.ToUpper().Substring(0, 2) != "SN")
                        {
                            return;
                        }
                        Logger.Info(deviceProfile.IPv4Address + " " + deviceProfile.DeviceId + " " +
                                    deviceProfile.DeviceModel + " " + deviceProfile.DeviceTypeString);
                        //if type is hikcamera,update the devicetype
                        if (NodeTypeConverter.ToType(deviceProfile.DeviceTypeString) == NodeType.HikCamera)
                        {
                            // For HikCamera types the ConvertDeviceModel result is replaced by the
                            // model prefix parsed out of the DeviceId.
                            deviceProfile.DeviceModel = this.UpdateDeviceTypeForHikCamera(deviceProfile.DeviceId);
                        }


                        if (CameraFound != null)
                        {
                            // Posted the same way as DecoderFound, with the profile captured per
                            // announcement.
                            _uiSyncContext.Post(_ =>
                            {
                                CameraFound?.Invoke(this, new DeviceProfileEventArgs(deviceProfile));

                            }, null); // 发布事件到主线程
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Warn("DeviceDetector UdpCamDetector_OnNewCameraFound" + exception.Message);
            }
        }

        /// <summary>
        /// Splits the upper-cased DeviceId into a leading model part and a fixed-length trailing
        /// part, and returns only the leading part. The tail length is chosen from the ID's prefix
        /// and suffix. If an ID is shorter than the tail its branch removes, Substring throws. The
        /// exception reaches the caller's catch, so that camera is never posted.
        /// </summary>
        string UpdateDeviceTypeForHikCamera(string deviceId)
        {
            deviceId = deviceId.ToUpper();

            string devicetype = String.Empty;
            string deviceSeq = String.Empty;
            //deviceId上抛获取的会出现后缀WC，WU的情况
            if (deviceId.Substring(0, 3) == "VSX") //vsxip
            {
                // VSX IDs ending in "WC" or "WU" drop a 25-character tail. A 35-character ID
                // returns its first 10 characters.
                if (deviceId.Substring(deviceId.Length - 2, 2) == "WC" ||
                    deviceId.Substring(deviceId.Length - 2, 2) == "WU") //25位值
                {
                    devicetype = deviceId.Substring(0, deviceId.Length - 25);
                    deviceSeq = deviceId.Substring(deviceId.Length - 25, 25);
                }
                else //21位值
                {
                    // Other VSX IDs drop 21 characters. If the remaining head then ends in "00" or
                    // "01", those two characters are dropped too. A 33-character ID whose
                    // 12-character head ends in "01" returns its first 10 characters.
                    devicetype = deviceId.Substring(0, deviceId.Length - 21);
                    if (devicetype.Substring(devicetype.Length - 2, 2) == "00" ||
                        devicetype.Substring(devicetype.Length - 2, 2) == "01")
                    {
                        devicetype = devicetype.Substring(0, devicetype.Length - 2);
                        deviceSeq = deviceId.Substring(deviceId.Length - 23, 23);
                    }
                    else
                    {
                        deviceSeq = deviceId.Substring(deviceId.Length - 21, 21);
                    }
                }
            }
            else if (deviceId.Substring(0, 2) == "VX") //vx
            {
                // VX IDs drop a 21-character tail, so a 30-character ID returns its first 9
                // characters.
                devicetype = deviceId.Substring(0, deviceId.Length - 21);
                deviceSeq = deviceId.Substring(deviceId.Length - 21, 21);
            }
            else if (deviceId.Substring(0, 12) == "SN-2S-CPIR-W") //sn
            {
                // The head is exactly the 12-character model the test compared against. An ID
                // under 12 characters throws in that test.
                devicetype = deviceId.Substring(0, 12);
                deviceSeq = WpfApplication.Right(deviceId, 12);
            }
            else //信威，朝歌，振兴，赛尔-》23
            {
                // The remaining IDs choose the tail by suffix: 25 for "WC"/"WU", 24 for a lone
                // trailing "W", otherwise 23. A 40-character ID ending in "W" returns its first 16
                // characters.
                if (WpfApplication.Right(deviceId, 2) == "WC" || WpfApplication.Right(deviceId, 2) == "WU") //append
                {
                    devicetype = deviceId.Substring(0, deviceId.Length - 25);
                    deviceSeq = WpfApplication.Right(deviceId, 25);
                }
                else if (WpfApplication.Right(deviceId, 1) == "W") //append
                {
                    devicetype = deviceId.Substring(0, deviceId.Length - 24);
                    deviceSeq = WpfApplication.Right(deviceId, 24);
                }
                else
                {
                    devicetype = deviceId.Substring(0, deviceId.Length - 23);
                    deviceSeq = WpfApplication.Right(deviceId, 23);
                }
            }

            return devicetype;
        }

        public void StartDetect(IntPtr window, bool forcePause)
        {
            // The window handle goes to the generic detector before it starts. The Dorlezo
            // detector is started after it.
            GetUdpCamDetector().SetWindowHandle(window);
            GetUdpCamDetector().StartDetect();
            GetDorlezoUdpDetector().StartDetect();
        }

        public void StopDetect()
        {
            // Stops both detectors without destroying them, so Restart or StartDetect can be used
            // on them again.
            _udpCamDetector.StopDetect();
            _udpDorlezoCamDetector.StopDetect();
        }

        /// <summary>
        /// 恢复抓包
        /// </summary>
        public void OnFoundUdpCamera()
        {
            // Forwards to the generic detector only; the Dorlezo detector gets no matching call.
            if (GetUdpCamDetector() != null)
            {
                GetUdpCamDetector().OnFoundUdpCamera();
            }
        }

        public void Restart()
        {
            // Used by DeviceManager on a repeat restart in place of building a new DeviceDetector.
            // Detection is not stopped, and handlers are not attached again.
            GetUdpCamDetector().RefreshList();
            GetDorlezoUdpDetector().RefreshList();
        }
    }
}
