/*
 * Keeps one process-wide manager that owns the device detectors and three lists: decoders, cameras
 * and DVRs. It turns detector events into list entries and AddDecoder, AddCamera or AddDvr events.
 * RestartCameraDetection clears the camera and DVR lists, replaces the DvrDetector, and starts or
 * refreshes the shared DeviceDetector. RestartDecoderDetection does the same for the decoder list.
 * GetCameraType and GetServerName look up an IP in CameraList or DvrList to label a stream source.
 */
using System;
using System.Collections.Generic;
using Melbeno.DecoderSetup.Core.Imported;
using Melbeno.Log;

namespace Melbeno.DecoderSetup.Core
{
    /// <summary>
    /// 设备管理器
    /// in order to manage devices avaible, we need a singleton for it,because of the thread .
    /// </summary>
    public class DeviceManager
    {
        /// <summary>
        /// Static and shared by both restart methods. Whichever runs first builds, subscribes and
        /// starts it, and later calls only call Restart on it.
        /// </summary>
        private static DeviceDetector _deviceDetector;
        /// <summary>
        /// Replaced on every RestartCameraDetection. The MelbenoDvrDetector getter can also create
        /// one, without attaching DvrFound.
        /// </summary>
        private static DvrDetector _dvrDetector;
        private static readonly DeviceManager GlobalSingleton;
        private static readonly ILogger Logger;

        /// <summary>
        /// These Add events are raised directly, not posted, from the found handlers after a new
        /// profile is stored. They therefore run wherever the detectors' posted events run.
        /// </summary>
        public EventHandler<DeviceProfileEventArgs> AddDecoder;

        public EventHandler<DeviceProfileEventArgs> AddCamera;

        public EventHandler<DeviceProfileEventArgs> AddDvr;

        /// <summary>
        /// 解码器列表
        /// </summary>
        public DeviceProfileCollection DecoderList
        {
            // Created in the constructor and replaced by a new collection on each
            // RestartDecoderDetection. A caller still holding the old reference keeps a cleared
            // list.
            get;
            private set;
        }

        /// <summary>
        /// 摄像机列表
        /// </summary>
        public DeviceProfileCollection CameraList
        {
            // Initialized here. RestartCameraDetection clears it in place, so existing references
            // stay valid.
            get;
            private set;
        } = new DeviceProfileCollection();

        /// <summary>
        /// 录像机列表
        /// </summary>
        public DeviceProfileCollection DvrList
        {
            // Keyed by the Guid that DvrDetector assigns to each reply, and cleared in place on
            // later restarts.
            get;
            private set;
        }

        /// <summary>
        /// 解码器接入器
        /// </summary>
        public DecoderAccesser DecoderHelper
        {
            get
            {
                return DecoderAccesser.GetInstance();
            }
        }

        /// <summary>
        /// 设备探测器
        /// </summary>
        public DeviceDetector DevDetector
        {
            get
            {
                // Null until a restart method builds the detector, and null again after
                // ReleaseResource.
                return _deviceDetector;
            }
        }

        /// <summary>
        /// 录像机搜索工具
        /// </summary>
        public DvrDetector MelbenoDvrDetector
        {
            get
            {
                // Creates a DvrDetector on first access when none exists. RestartCameraDetection
                // disposes and replaces whatever this holds.
                return _dvrDetector ?? (_dvrDetector = new DvrDetector());
            }
        }

        /// <summary>
        /// Get Singleton
        /// </summary>
        /// <returns></returns>
        public static DeviceManager GetInstance()
        {
            // Returns the one instance built by the static constructor; the private constructor
            // prevents any other.
            return GlobalSingleton;
        }

        static DeviceManager()
        {
            _deviceDetector = null;
            _dvrDetector = null;
            Logger = LogService.GetLogger();
            GlobalSingleton = new DeviceManager();
        }

        private DeviceManager()
        {
            DecoderList = new DeviceProfileCollection();
            // Local adapters are read once, at construction. The restart methods do not refresh
            // LocalIPs.
            LocalIPs = NetworkUtility.GetLocalIPs();
        }

        public List<NetworkAdapterInfo> LocalIPs { get; set; }

        /// <summary>
        /// True when more than one local adapter was found, for example a wired and a wireless
        /// interface.
        /// </summary>
        public bool NeedCheckDvrsIp
        { get { return LocalIPs.Count > 1; } }

        /// <summary>
        /// 是否有录像机
        /// </summary>
        /// <returns></returns>
        public bool HasDvrInList()
        {
            return DvrList.GetCount() > 0;
        }

        ///<summary>
        ///重启探测摄像机
        ///清空摄像机列表
        ///清空录像机列表
        ///停止录像机探测线程
        ///初始化录像机探测线程
        ///订阅录像机发现事件
        ///开始探测录像机
        ///初始化摄像机探测线程
        ///订阅摄像机发现事件
        ///开始探测摄像机
        /// </summary>
        public void RestartCameraDetection(IntPtr mainWindowHandle, bool forcePause)
        {
            Logger.Info("start");
            // DvrList is created lazily here, so DvrFound and the lookups below depend on this
            // having run once.
            if (CameraList != null)
            {
                CameraList.Clear();
            }
            else
            {
                CameraList = new DeviceProfileCollection();
            }

            if (DvrList != null)
            {
                DvrList.Clear();
            }
            else
            {
                DvrList = new DeviceProfileCollection();
            }

            // The old detector is disposed first so its UdpClient on port 4112 is closed before
            // the new detector binds the same port in StartDetection.
            if (_dvrDetector != null)
            {
                _dvrDetector.Dispose();
            }

            _dvrDetector = null;
            GC.SuppressFinalize(this);

            _dvrDetector = new DvrDetector();
            // Attached before StartDetection because the receive loop builds and posts a profile
            // only when DvrFound already has a subscriber.
            _dvrDetector.DvrFound += DvrFound;
            _dvrDetector.StartDetection();

            // The window handle and forcePause reach the detector only when it is first created.
            // Later calls just call Restart.
            if (_deviceDetector == null)
            {
                _deviceDetector = new DeviceDetector();
                _deviceDetector.CameraFound += CameraFound;
                _deviceDetector.DecoderFound += DecoderFound;
                _deviceDetector.StartDetect(mainWindowHandle, forcePause);
            }
            else
            {
                _deviceDetector.Restart();
            }
            Logger.Info("end");
        }

        public void RestartDecoderDetection(IntPtr mainWindowHandle, bool forcePause)
        {
            Logger.Info("start");

            // The old list is cleared before being replaced, so holders of the previous reference
            // also see it empty.
            if (DecoderList != null)
            {
                DecoderList.Clear();
            }

            DecoderList = new DeviceProfileCollection();

            if (_deviceDetector == null)
            {
                _deviceDetector = new DeviceDetector();
                _deviceDetector.CameraFound += CameraFound;
                _deviceDetector.DecoderFound += DecoderFound;
                _deviceDetector.StartDetect(mainWindowHandle, forcePause);
            }
            else
            {
                _deviceDetector.Restart();
            }

            Logger.Info("end");
        }

        ///<summary>
        ///发现录像机响应函数
        /// </summary>
        private void DvrFound(object sender, DeviceProfileEventArgs e)
        {
            if (e.Profile != null)
            {
                Logger.Info("start" + e.Profile.IPv4Address);
                // DVRs are de-duplicated by IPv4 address. A DVR answering repeatedly, which gets a
                // new Guid each time, is stored once.
                if (!DvrList.HasSameDvr(e.Profile.IPv4Address))
                {
                    DvrList.Add(e.Profile.Guid, e.Profile);
                    if (AddDvr != null)
                    {
                        AddDvr(this, new DeviceProfileEventArgs(e.Profile));
                    }
                }

                Logger.Info("end" + e.Profile.IPv4Address);
            }
        }

        /// <summary>
        /// 设备发现响应函数(首次发现设备时执行)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DecoderFound(object sender, DeviceProfileEventArgs e)
        {
            if (e.Profile != null)
            {
                Logger.Info("start" + e.Profile.IPv4Address);
                // Decoders are de-duplicated by MAC address. A profile with an empty MAC never
                // counts as a duplicate.
                if (!DecoderList.HasSameCamera(e.Profile))
                {
                    DecoderList.Add(e.Profile.Guid, e.Profile);

                    if (AddDecoder != null)
                    {
                        AddDecoder(this, new DeviceProfileEventArgs(e.Profile));
                    }
                }

                Logger.Info("end" + e.Profile.IPv4Address);
            }
        }

        /// <summary>
        /// 摄像机发现响应函数(首次发现设备时执行)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CameraFound(object sender, DeviceProfileEventArgs e)
        {
            if (e.Profile != null)
            {
                Logger.Info("start" + e.Profile.IPv4Address);
                // Same MAC-based check as for decoders. Unlike the other handlers, this one writes
                // no end log entry.
                if (!CameraList.HasSameCamera(e.Profile))
                {
                    CameraList.Add(e.Profile.Guid, e.Profile);

                    if (AddCamera != null)
                    {
                        AddCamera(this, new DeviceProfileEventArgs(e.Profile));
                    }
                }
            }
        }

        public void ReleaseResource()
        {
            Logger.Info("Start");
            // Only drops the reference; the detector is not stopped or disposed. The next restart
            // call then builds and subscribes a new DeviceDetector.
            _deviceDetector = null;
            Logger.Info("end");
        }

        /// <summary>
        /// 获取摄像机种类
        /// </summary>
        public string GetCameraType(DecoderLib.StreamModeType type, string iporUrl)
        {
            // IP mode uses the string directly as the lookup key, while URL mode first extracts an
            // IP with UrlHelper.FindIP. No match, or any other mode, yields string.Empty.
            if (type == DecoderLib.StreamModeType.IP)
            {
                var deviceProfileEx = CameraList.GetDeviceProfileExByIP(iporUrl);
                if (deviceProfileEx != null)
                {
                    return deviceProfileEx.DeviceModel;
                }
            }
            else if (type == DecoderLib.StreamModeType.URL)
            {
                string ip = UrlHelper.FindIP(iporUrl);
                if (!string.IsNullOrEmpty(ip))
                {
                    var deviceProfileEx = CameraList.GetDeviceProfileExByIP(ip);
                    if (deviceProfileEx != null)
                    {
                        return deviceProfileEx.DeviceModel;
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// 获取录像机名称
        /// </summary>
        public string GetServerName(DecoderLib.StreamModeType type, string iporUrl)
        {
            try
            {
                // Only URL mode without "@" in the string is resolved. Every other input returns
                // string.Empty.
                if (type == DecoderLib.StreamModeType.URL && !iporUrl.Contains("@"))
                {
                    if (!iporUrl.Contains("rtsp://"))
                    {
                        return string.Empty;
                    }

                    string ip = iporUrl.Substring(7);
                    int indexColon = ip.IndexOf(":");
                    int indexDiv = ip.IndexOf("/");
                    if (indexColon > 0)
                    {
                        ip = ip.Substring(0, indexColon);
                    }
                    else if (indexDiv > 0)
                    {
                        ip = ip.Substring(0, indexDiv);
                    }

                    var deviceProfileEx = DvrList.GetDeviceProfileExByIP(ip);
                    if (deviceProfileEx != null)
                    {
                        return deviceProfileEx.DeviceId + "(" + deviceProfileEx.IPv4Address + ")";
                    }
                }

                return string.Empty;
            }
            catch (Exception e)
            {
                // Any exception, such as a null iporUrl or a DvrList not yet created, is logged
                // and returned as an empty name.
                Logger.Error(e.Message);
                return string.Empty;
            }
        }
    }
}
