/*
 * Discovers network cameras through the SADP library and reports each one to subscribers on the
 * thread that started detection. StartDetect installs the native dependencies, then runs a
 * dedicated STA background thread that creates the SadpWrapper, starts it with CallBackAction and
 * blocks until Destroy signals the exit event. Each device the library reports is copied into a
 * HikCamera, passed through the filter handler and posted to IpCameraFound via the captured
 * synchronization context. RefreshList, ForceRefreshList, StopDetect, ActivateCam and
 * ChangeNetworkSetting all act on the shared _sadp instance, which is null before the detect
 * thread has created it and after that thread exits.
 */
using System;
using System.Security.Cryptography;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Melbeno.CameraCommon.CameraHelper;
using Melbeno.CameraCommon.SadpLibWrapper;
using Melbeno.Log;
using Melbeno.WpfCommon.UI.CustomMessageBox;

namespace Melbeno.CameraCommon.CameraHelper.Detect;

public class HikCamDetector : ICameraDetector
{
    /// <summary>
    /// Created anew by each StartDetect and uninstalled by Destroy.
    /// </summary>
    private DependenceInstaller _dependenceInstaller;
    public bool IsCameraDetectedEventTriggered { get; set; }
    /// <summary>
    /// Counts StartDetect calls; it is only written to the log, by the start, refresh and stop
    /// methods.
    /// </summary>
    private int _nCount;
    /// <summary>
    /// Decides for each reported device whether IpCameraFound fires; filters come in through
    /// AddFilterItem and are consulted under locker in CallBackAction.
    /// </summary>
    private readonly DetectionFilterHandler _filterHandler = new DetectionFilterHandler();
    /// <summary>
    /// Written by the detect thread (created there, set to null when it exits) and read by the
    /// public methods from other threads, so it may be null when they run.
    /// </summary>
    private SadpWrapper _sadp;
    /// <summary>
    /// Raised once for each camera that passes the filters, on the captured synchronization
    /// context, each time with a new GUID string.
    /// </summary>
    public EventHandler<CameraEventArgs> IpCameraFound;
    /// <summary>
    /// Captured from the thread calling StartDetect; if that thread has no context this stays null,
    /// Post in CallBackAction throws, and the callback's catch logs it and returns -1.
    /// </summary>
    private SynchronizationContext _uiSyncContext;
    /// <summary>
    /// Auto-reset, so one Set from Destroy releases the single WaitOne in the detect thread.
    /// </summary>
    private readonly AutoResetEvent _detectThreadExitEvent = new AutoResetEvent(false);
    private static readonly ILogger Logger = LogService.GetLogger();
    private Thread _detectThread;
    /// <summary>
    /// Serialises the filter check and event posting across callback invocations.
    /// </summary>
    private object locker = new object();

    /// <summary>
    /// 添加过滤器
    /// </summary>
    public void AddFilterItem(DetectionFilterItem item)
    {
        _filterHandler.AddFilter(item);
    }

    /// <summary>
    /// 刷新相机列表
    /// </summary>
    public void RefreshList()
    {
        Logger.Info(_nCount.ToString());
        try
        {
            // Anything but 1 means the inquiry failed; Refresh also yields -1 when the native
            // export can't be resolved.
            if (_sadp != null && _sadp.Refresh() != 1)
            {
                // 2002 is SadpConst.SADP_NOT_START_ERROR, so the library is started again with the
                // same callback, this time from the calling thread.
                if (2002 == GetErrorCode())
                    _sadp.Start(CallBackAction);
                // 2004 is SadpConst.SADP_GET_ADAPTER_FAIL_ERROR, which is shown to the user as an
                // NPF service failure.
                if (2004 == GetErrorCode())
                    CustomMessageBox.Show(
                        "Failed to start the NPF service.  It may need to be restarted manually. Please contact technical support for further information.",
                        "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ex.Message);
        }
    }

    /// <summary>
    /// Clears the library's device list before sending a new inquiry; failures are only logged
    /// through GetErrorCode, and unlike RefreshList there is no restart on error 2002.
    /// </summary>
    public void ForceRefreshList()
    {
        Logger.Info(_nCount.ToString());
        if (_sadp != null && _sadp.CleanUp() != 1)
            GetErrorCode();
        try
        {
            if (_sadp != null && _sadp.Refresh() != 1) GetErrorCode();
        }
        catch (Exception ex)
        {
            Logger.Error(ex.Message);
        }
    }

    /// <summary>
    /// 销毁
    /// </summary>
    public void Destroy()
    {
        _dependenceInstaller.Uninstall();
        // Lets the detect thread leave its WaitOne and set _sadp to null.
        _detectThreadExitEvent.Set();
    }

    /// <summary>
    /// 开启相机探测
    /// </summary>
    public void StartDetect()
    {
        // Until the new thread creates its wrapper, the other methods see no instance.
        _sadp = null;
        _dependenceInstaller = new SadpDependenceInstaller();
        // Puts Sadp.dll and its dependencies in place and starts the NPF service before the
        // wrapper loads the DLL.
        _dependenceInstaller.Install();
        _nCount++;
        Logger.Info(_nCount.ToString());

        try
        {
            IsCameraDetectedEventTriggered = false;
            // Must be read here on the calling thread, because the new thread starts with no
            // context of its own for CallBackAction to post to.
            _uiSyncContext = SynchronizationContext.Current;
            var threadStart = new ThreadStart(() =>
            {
                _sadp = new SadpWrapper(); //线程里面创建
                // Registers CallBackAction, which the library then calls once per reported device.
                if (_sadp.Start(CallBackAction) != 1) GetErrorCode();
                // Keeps the thread that owns the wrapper, and with it the loaded DLL, alive until
                // Destroy sets the event.
                _detectThreadExitEvent.WaitOne();
                _sadp = null;
            });
            _detectThread = new Thread(threadStart);
            _detectThread.SetApartmentState(ApartmentState.STA);
            _detectThread.IsBackground = true; //默认为False  前台  True 后台
            _detectThread.Name = @"DetectHikCamera";

            _detectThread.Start();
        }
        catch (Exception ex)
        {
            Logger.Error(ex.Message);
        }
    }

    /// <summary>
    /// 激活设备
    /// </summary>
    /// <param name="sn"></param>
    /// <param name="sPassword"></param>
    /// <returns></returns>
    public bool ActivateCam(String sn, String sPassword)
    {
        if (_sadp == null)
        {
            Logger.Info(sn + @" Failed");
            return false;
        }
        if (_sadp.ActivateDecoder(sn, sPassword) != 1)
        {
            var code = GetErrorCode();
            // Even when the call does not return 1, a last error of 0 (SADP_NOERROR) or 2021 is
            // counted as success.
            if (code == 0 || code == 2021)
            {
                return true;
            }

            Logger.Info(sn + @" Failed");
            return false;
        }
        else
        {
            Logger.Info(sn + @" success");
            return true;
        }
    }

    /// <summary>
    /// SADP错误代码
    /// </summary>
    /// <returns></returns>
    private int GetErrorCode()
    {
        try
        {
            // A null _sadp throws here and yields -1; GetLastError itself also returns -1 when its
            // export is missing.
            var errorCode = _sadp.GetLastError();
            if (errorCode != 0)
                Logger.Error(@"GetErrorCode is " + errorCode);
            return errorCode;
        }
        catch (Exception ex)
        {
            Logger.Error(ex.Message);
            return -1;
        }
    }

    /// <summary>
    ///  停止探测
    /// </summary>
    public void StopDetect()
    {
        Logger.Info(_nCount.ToString());
        if (_sadp != null && _sadp.Stop() != 1)
            GetErrorCode();
    }

    /// <summary>
    /// Called by the native library for each device it reports; maps the native record into a
    /// HikCamera and returns 0, or -1 if anything throws.
    /// </summary>
    private int CallBackAction(ref SADP_DEVICE_INFO lpDeviceInfo, IntPtr user)
    {
        try
        {
            var cam = new HikCamera();

            cam.NetworkConfig.IpAddressV4 = lpDeviceInfo.szIPv4Address;
            cam.NetworkConfig.DhcpEnabled = lpDeviceInfo.byDhcpEnabled == 1;
            cam.NetworkConfig.Port = (UInt16)lpDeviceInfo.dwPort;
            cam.NetworkConfig.Ipv6MaskLen = lpDeviceInfo.byIPv6MaskLen;
            cam.NetworkConfig.GatewayV4 = lpDeviceInfo.szIPv4Gateway;
            cam.NetworkConfig.SubnetMaskV4 = lpDeviceInfo.szIPv4SubnetMask;
            cam.NetworkConfig.IpAddressV6 = lpDeviceInfo.szIPv6Address;
            cam.NetworkConfig.GatewayV6 = lpDeviceInfo.szIPv6Gateway;

            cam.SerialNo = lpDeviceInfo.szSerialNO;
            cam.MacAddress = lpDeviceInfo.szMAC;
            cam.RegistMacAddress = lpDeviceInfo.szMAC;
            cam.Activated = lpDeviceInfo.byActivated == 0;
            cam.DeviceTypeDescription = lpDeviceInfo.szDevDesc;
            cam.FirmwareVersion = lpDeviceInfo.szDeviceSoftwareVersion;
            cam.UserName = "admin";
            cam.Password = "12345";

            Logger.Info(cam.NetworkConfig.IpAddressV4 + " " + cam.MacAddress);

            lock (locker)
            {
                // Cameras the filter handler rejects are dropped without any event.
                if (_filterHandler.Handle(cam))
                {
                    // Copying the delegate keeps the null check and the later call on the same
                    // value even if the field changes meanwhile.
                    var handler = IpCameraFound;
                    if (handler != null)
                    {
                        // Post queues the handler on the captured context and returns at once, so
                        // the native callback does not wait for subscriber code.
                        _uiSyncContext.Post(_ =>
                        {
                            handler(this, new CameraEventArgs(cam, Guid.NewGuid().ToString()));
                        }, null);
                    }
                }
            }
            return 0;
        }
        catch (Exception ex)
        {
            Logger.Error(ex.Message);
            return -1;
        }
    }

    /// <summary>
    /// 修改IP
    /// </summary>
    /// <param name="cam"></param>
    /// <param name="config"></param>
    /// <returns></returns>
    public bool ChangeNetworkSetting(Camera cam, NetworkConfigure config)
    {
        SADP_DEV_NET_PARAM pSadpNetParam = new SADP_DEV_NET_PARAM();
        pSadpNetParam.szIPv4Address = config.IpAddressV4;
        pSadpNetParam.byDhcpEnable = (byte)(config.DhcpEnabled ? 1 : 0);
        pSadpNetParam.byIPv6MaskLen = config.Ipv6MaskLen;
        pSadpNetParam.byRes = config.Reserve;
        pSadpNetParam.szIPv4Gateway = config.GatewayV4;
        pSadpNetParam.szIPv4SubNetMask = config.SubnetMaskV4;
        // Empty IPv6 fields are sent as "::", the unspecified address, rather than as empty
        // strings.
        pSadpNetParam.szIPv6Address = string.IsNullOrEmpty(config.IpAddressV6) ? @"::" : config.IpAddressV6;
        pSadpNetParam.szIPv6Gateway = string.IsNullOrEmpty(config.GatewayV6) ? @"::" : config.GatewayV6;
        pSadpNetParam.wHttpPort = config.HttpPort;
        pSadpNetParam.wPort = config.Port;


        // Normalises the MAC to lower case with dashes: a bare 12-digit value gets a dash every
        // two digits, the positions 2, 5, 8, 11, 14 accounting for dashes already added, e.g.
        // aabbccddeeff becomes aa-bb-cc-dd-ee-ff.
        var sMac = cam.MacAddress.ToLower();
        var index = sMac.IndexOf("-");
        if (index < 0)
        {
            sMac = sMac.Insert(2, "-");
            sMac = sMac.Insert(5, "-");
            sMac = sMac.Insert(8, "-");
            sMac = sMac.Insert(11, "-");
            sMac = sMac.Insert(14, "-");
        }

        // The camera's stored password authenticates the change; cam itself is not updated, so the
        // log shows its old address next to the new one.
        if (_sadp.ChangeIpInfo(sMac, cam.Password, ref pSadpNetParam) != 1)
        {
            GetErrorCode();
            Logger.Info(cam.NetworkConfig.IpAddressV4 + @" To " + config.IpAddressV4 + @"Failed");
            return false;
        }

        Logger.Info(cam.NetworkConfig.IpAddressV4 + @" To " + config.IpAddressV4 + @" success");
        return true;
    }
}
