/*
 * Discovers cameras through the native admin-tool library and reports them as UdpCamera objects.
 * StartDetect extracts the library if needed and starts an STA background thread that creates an
 * AdminDllWrapper, configures it and blocks until StopDetect signals the exit event. Each
 * OnFoundUdpCamera call starts a short thread running GetCam, which fetches the changed device's
 * information text, reads fields from it by key, applies the filter and posts IpCameraFound to the
 * captured context. The wrapper field is set only while the worker thread waits, and GetCam and
 * RefreshList depend on it.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Melbeno.CameraCommon.AdminToolWrapper;
using Melbeno.CameraCommon.CameraHelper.Detect;
using Melbeno.Log;

namespace Melbeno.CameraCommon.CameraHelper.Detect
{
    public class UdpCamDetector : ICameraDetector
    {
        private AdminToolDependenceInstaller? _adminToolDependenceInstaller;
        private static readonly ILogger Logger = LogService.GetLogger();
        public bool IsCameraDetectedEventTriggered { get; set; }

        /// <summary>
        /// Auto-reset: one Set releases one WaitOne, and a Set with no thread waiting stays
        /// signalled and releases the next worker at once.
        /// </summary>
        private readonly AutoResetEvent _detectThreadExitEvent = new AutoResetEvent(false);

        private SynchronizationContext _uiSyncContext;

        /// <summary>
        /// Every camera GetCam builds passes through Handle; a false result means it isn't
        /// reported.
        /// </summary>
        private DetectionFilterHandler _filterHandler = new DetectionFilterHandler();
        private Thread _detectThread;
        /// <summary>
        /// Set it through SetWindowHandle before StartDetect, because the worker thread reads it
        /// when it registers with the native library; it is zero by default.
        /// </summary>
        private nint _windowHandle = IntPtr.Zero;

        /// <summary>
        /// Message number passed to SetMessage together with the window handle.
        /// </summary>
        public const int WmNotifyNewDevice = 1357;
        const  int AdminMdnsPort = 5353;

        private AdminDllWrapper? _adminDllWrapper;
        public EventHandler<CameraEventArgs>? IpCameraFound;
        public void SetWindowHandle(nint windowHandle)
        {
            this._windowHandle = windowHandle;
        }

        public void StartDetect()
        {
            Logger.Info("start...");
            // Cleared here so OnFoundUdpCamera accepts calls again after a StopDetect.
            IsStoped = false;
            // The library is extracted only on the first start or after StopDetect has cleared the
            // installer, and ReleaseDll also skips a file that already exists.
            if (_adminToolDependenceInstaller == null)
            {
                _adminToolDependenceInstaller = new AdminToolDependenceInstaller();
                _adminToolDependenceInstaller.Install();
            }


            try
            {
                IsCameraDetectedEventTriggered = false;
                // Captured on the calling thread; GetCam posts its events here, so StartDetect
                // should run on the thread that should receive them.
                _uiSyncContext = SynchronizationContext.Current;
                _detectThread = new Thread(new ThreadStart(() =>
                {
                    // The wrapper is created on this thread, so the library loads here; the
                    // configuration calls run in this order: API mode, init, window registration,
                    // then the refresh settings.
                    _adminDllWrapper = new AdminDllWrapper();
                    _adminDllWrapper.SetApiMode(AdminToolHeader.ADM_API2);
                    _adminDllWrapper.InitAdminTool(AdminMdnsPort);

                    _adminDllWrapper.SetMessage(_windowHandle, WmNotifyNewDevice);
                    
                    _adminDllWrapper.SetRefreshLoopCount(1);
                    _adminDllWrapper.SetRefreshInterval(3);
                    _adminDllWrapper.ResetRefreshRemainCount();

                    // Blocks until StopDetect sets the event, keeping the wrapper alive meanwhile;
                    // afterwards the field is cleared, so a later GetCam sees null and returns.
                    _detectThreadExitEvent.WaitOne();

                    _adminDllWrapper = null;
                }));
                // Being a background thread, it doesn't keep the process alive once the foreground
                // threads end.
                _detectThread.SetApartmentState(ApartmentState.STA);
                _detectThread.IsBackground = true;
                _detectThread.Name = "DetectUdpCamera";
                _detectThread.Start();

            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
            }
        }

        /// <summary>
        /// Checked by OnFoundUdpCamera, set by StopDetect and cleared by StartDetect.
        /// </summary>
        public bool IsStoped { get; set; }
        public void StopDetect()
        {
            IsStoped = true;
            // This installer's Uninstall is empty, so the library file stays; clearing the field
            // makes the next StartDetect run Install again.
            if (_adminToolDependenceInstaller != null)
            {
                _adminToolDependenceInstaller.Uninstall();
            }
            _adminToolDependenceInstaller = null;
            // Wakes the waiting worker, which clears the wrapper and exits.
            _detectThreadExitEvent.Set();
        }

        public  void AddFilterItem(DetectionFilterItem item)
        {

        }

        #region private

        /// <summary>
        /// Builds one camera per native change notification. The device id from GetChangedDevice
        /// selects the information text, and every later field is looked up by key in that same
        /// text. Lookups whose result isn't checked yield whatever the builder holds, which is
        /// empty if nothing was written.
        /// </summary>
        private void GetCam()
        {
            EventHandler<CameraEventArgs>? raiseIpCameraDetectedEvent;
            StringBuilder deviceid = new StringBuilder(1024);
            // Read once: StopDetect lets the worker thread clear the field while this runs.
            AdminDllWrapper? adminDllWrapper = _adminDllWrapper;
            if (adminDllWrapper == null)
            {
                return;
            }

            // A result of 0 or less, including -1 for a missing export, means there's no device to
            // read; it is logged as an error.
            if (adminDllWrapper.GetChangedDevice(deviceid) <= 0)
            {
                Logger.Error("IPC2_GetChangedDevice fail");
                return;
            }

            DeviceInfo deviceInfo = new DeviceInfo();

            UdpCamera cam = new UdpCamera();
            string deviceIndex = deviceid.ToString();

            // 2048 is both the capacity and the limit passed, so the text can't exceed the buffer.
            deviceInfo.info_str = new StringBuilder(2048);
            adminDllWrapper.GetInformation(deviceIndex, deviceInfo.info_str, 2048);

            deviceInfo.device_type = new StringBuilder(100);
            adminDllWrapper.Get_info_str(deviceInfo.info_str.ToString(), "devicetype", deviceInfo.device_type, 100);

            deviceInfo.device_name = new StringBuilder(64);

            adminDllWrapper.Get_info_str(deviceInfo.info_str.ToString(), "prod_sname", deviceInfo.device_name, 64);

            deviceInfo.description = new StringBuilder(1024);
            adminDllWrapper.Get_info_str_enc(deviceInfo.info_str.ToString(), "description", deviceInfo.description, 1024);

            // When eth_count can't be read (the call returns 0 or -1) it falls back to 1; either
            // way only networks[0] is filled.
            if (adminDllWrapper.Get_info_int(deviceInfo.info_str.ToString(), "eth_count", ref deviceInfo.eth_count) <= 0)
                deviceInfo.eth_count = 1;
            deviceInfo.networks = new NetworkInfo[AdminToolHeader.MAX_NETWORK];

            deviceInfo.networks[0].eth_ip = new StringBuilder(64);
            adminDllWrapper.Get_info_str(deviceInfo.info_str.ToString(), "eth_ip", deviceInfo.networks[0].eth_ip, 64);

            deviceInfo.networks[0].eth_mac = new StringBuilder(64);
            adminDllWrapper.Get_info_str(deviceInfo.info_str.ToString(), "eth_mac", deviceInfo.networks[0].eth_mac, 64);

            deviceInfo.networks[0].eth_subnet = new StringBuilder(64);
            adminDllWrapper.Get_info_str(deviceInfo.info_str.ToString(), "eth_subnet", deviceInfo.networks[0].eth_subnet, 64);

            deviceInfo.networks[0].eth_gateway = new StringBuilder(64);
            adminDllWrapper.Get_info_str(deviceInfo.info_str.ToString(), "eth_gateway", deviceInfo.networks[0].eth_gateway, 64);

            deviceInfo.sys_serialno = new StringBuilder(64);
            adminDllWrapper.Get_info_str(deviceInfo.info_str.ToString(), "sys_serialno", deviceInfo.sys_serialno, 64);

            // Not checked: if this fails, web_port stays 0 and becomes Port 0 below.
            adminDllWrapper.Get_info_int(deviceInfo.info_str.ToString(), "web_port", ref deviceInfo.web_port);

            deviceInfo.boot_mode = new StringBuilder(100);
            adminDllWrapper.Get_info_str(deviceInfo.info_str.ToString(), "bootmode", deviceInfo.boot_mode, 100);
            // The boot mode picks the firmware key: "safe" reads "safe_ver" and appends a suffix,
            // so "1.0.2" becomes "1.0.2(safe)"; any other value reads "firmware".
            if (deviceInfo.boot_mode.ToString() == "safe")
            {
                deviceInfo.firmware_version = new StringBuilder(64);
                adminDllWrapper.Get_info_str(deviceInfo.info_str.ToString(), "safe_ver", deviceInfo.firmware_version, 64);

                cam.FirmwareVersion = deviceInfo.firmware_version.ToString() + "(safe)";
            }
            else
            {
                deviceInfo.firmware_version = new StringBuilder(64);
                adminDllWrapper.Get_info_str(deviceInfo.info_str.ToString(), "firmware", deviceInfo.firmware_version, 64);

                cam.FirmwareVersion = deviceInfo.firmware_version.ToString();
            }

            deviceInfo.bootloader_version = new StringBuilder(64);
            adminDllWrapper.Get_info_str(deviceInfo.info_str.ToString(), "bootloader", deviceInfo.bootloader_version, 64);
            deviceInfo.networks[0].eth_dns = new StringBuilder(64);
            adminDllWrapper.Get_info_str(deviceInfo.info_str.ToString(), "eth_dns", deviceInfo.networks[0].eth_dns, 64);


            cam.NetworkConfig.IpAddressV4 = deviceInfo.networks[0].eth_ip.ToString();
            cam.NetworkConfig.DhcpEnabled = false;
            // web_port is cast to ushort, so a value outside 0 to 65535 wraps around.
            cam.NetworkConfig.Port = (ushort)deviceInfo.web_port;
            cam.NetworkConfig.Ipv6MaskLen = 0;
            cam.NetworkConfig.GatewayV4 = deviceInfo.networks[0].eth_gateway.ToString();
            cam.NetworkConfig.SubnetMaskV4 = deviceInfo.networks[0].eth_subnet.ToString();

            cam.NetworkConfig.IpAddressV6 = "";
            cam.NetworkConfig.GatewayV6 = "";

            cam.SerialNo = deviceInfo.sys_serialno.ToString();
            cam.MacAddress = deviceInfo.networks[0].eth_mac.ToString();
            cam.RegistMacAddress = "";

            cam.Activated = true;

            // The type description comes from the "prod_sname" key, not from device_type; the
            // credentials are fixed values, not read from the device.
            cam.DeviceTypeDescription = deviceInfo.device_name.ToString();
            cam.UserName = "root";
            cam.Password = "pass";

            Logger.Info($"{cam.NetworkConfig.IpAddressV4} {cam.MacAddress}");
 
            // A camera the filter handler rejects is logged above but never reported.
            if (!_filterHandler.Handle(cam))
            {
                return;
            }

            raiseIpCameraDetectedEvent = IpCameraFound;
            if (raiseIpCameraDetectedEvent != null)
            {
                // Posted to the context captured in StartDetect, with a new GUID per notification.
                _uiSyncContext.Post(_ => raiseIpCameraDetectedEvent(this, new CameraEventArgs(cam, Guid.NewGuid().ToString())), null);
            }
        }

        /// <summary>
        /// Serialises only the thread creation; the GetCam threads themselves can run at the same
        /// time.
        /// </summary>
        private object locker=new object();
        /// <summary>
        /// Ignored after StopDetect; otherwise each call starts its own STA background thread for
        /// GetCam, so the caller isn't blocked by the native queries.
        /// </summary>
        public void OnFoundUdpCamera()
        {
            if (IsStoped)
                return;
            lock (locker)
            { 
            try
            {
                Thread thread = new Thread(new ThreadStart(GetCam));
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
            }
            }
        }

        public void RefreshList()
        {
           // Asks the native library to reset its refresh counter; it needs the worker thread's
           // wrapper, which exists only between StartDetect and StopDetect.
           _adminDllWrapper.ResetRefreshRemainCount();
        }

        /// <summary>
        /// Does nothing; StopDetect is what ends detection.
        /// </summary>
        public void Destroy()
        { 
            
        }
        #endregion
    }
}
