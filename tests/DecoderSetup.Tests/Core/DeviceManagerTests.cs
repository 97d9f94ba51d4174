/*
 * Runs the program's DeviceManager singleton against the simulated devices and checks what lands
 * in its DecoderList, CameraList and DvrList. Detection starts with a UiThreadContext as the
 * current context, so the finders post their results to it. Nothing runs that posted work until
 * WaitUntil or Search calls Pump on the test thread. Search also feeds the UDP camera finder by
 * hand through OnFoundUdpCamera once the finder's worker is ready. The tests rewrite the
 * simulator's device list and move decoders to other addresses.
 */
using System;
using System.Linq;
using System.Threading;
using DecoderLib;
using Melbeno.DecoderSetup.Core;
using Xunit;

namespace DecoderSetup.Tests.Core
{
    /// <summary>
    /// Finding decoders, cameras and recorder servers as the program joins it: the one
    /// DeviceManager starts the finders, whose searches the simulated devices answer.
    /// </summary>
    [Collection("Simulated devices")]
    public class DeviceManagerTests
    {
        private readonly SimulatedDevicesFixture _devices;
        /// <summary>
        /// The same instance, with the lists it fills, serves every test in the class.
        /// </summary>
        private static readonly DeviceManager Manager = DeviceManager.GetInstance();
        /// <summary>
        /// One context is shared by all tests, so work one test posted but never pumped is still
        /// queued for the next. Search pumps that work first.
        /// </summary>
        private static readonly UiThreadContext UiThread = new UiThreadContext();

        public DeviceManagerTests(SimulatedDevicesFixture devices)
        {
            _devices = devices;
        }

        /// <summary>
        /// The finders capture the context they are started in. It is set for that call alone:
        /// left on the test runner's thread, the runner's own continuations would be posted to
        /// it, where nothing runs them.
        /// </summary>
        private static void OnUiThread(Action start)
        {
            var runnerContext = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(UiThread);
            try
            {
                start();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(runnerContext);
            }
        }

        /// <summary>
        /// Pumps before each check so that posted results reach the lists, then polls every 50 ms.
        /// It returns false after 10 seconds, which the callers assert on.
        /// </summary>
        private static bool WaitUntil(Func<bool> condition)
        {
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (true)
            {
                UiThread.Pump();
                if (condition())
                {
                    return true;
                }
                if (DateTime.UtcNow > deadline)
                {
                    return false;
                }
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// The finders' searches as the program starts them; the window message that reports each
        /// IPAdminTool device is stood in for by OnFoundUdpCamera. What earlier searches posted
        /// runs first, as the program's UI thread would have run it already.
        /// </summary>
        private static void Search(Action start)
        {
            UiThread.Pump();
            OnUiThread(start);
            CameraCommon.DetectorTests.WaitUntilWorkerReady(Manager.DevDetector.GetUdpCamDetector());
            for (int i = 0; i < 4; i++)
            {
                Manager.DevDetector.OnFoundUdpCamera();
                Thread.Sleep(100);
            }
        }

        [Fact]
        public void RestartCameraDetection_ListsDecodersAndFilteredCameras()
        {
            // Three simulated devices: an SDK decoder at .71, a VX-2A-B-IWD camera at .72 and a
            // DS-2CD2042 at .73. Only .72 is expected in CameraList.
            DeviceFile.Use(
                "prod_sname=DS-6401HDI-T;eth_ip=127.0.0.71;eth_mac=00:11:22:33:44:71;eth_subnet=255.0.0.0;sys_serialno=DS-6401HDI-T0120200101CCRRD12345678WCVU;web_port=8000;firmware=V4",
                "prod_sname=VX-2A-B-IWD;eth_ip=127.0.0.72;eth_mac=00:11:22:33:44:72;sys_serialno=VX2ABIWD0120200101AAAA123456789;web_port=80;firmware=V1",
                "prod_sname=DS-2CD2042;eth_ip=127.0.0.73;eth_mac=00:11:22:33:44:73;sys_serialno=DS2CD0120200101AAAA123456789;web_port=80;firmware=V1");
            int decodersAdded = 0;
            // Interlocked is used because the event may be raised off the test thread.
            EventHandler<DeviceProfileEventArgs> onDecoder = (s, e) => Interlocked.Increment(ref decodersAdded);
            Manager.AddDecoder += onDecoder;
            try
            {
                Search(() => Manager.RestartCameraDetection(IntPtr.Zero, false));

                Assert.True(WaitUntil(() => Manager.DecoderList.GetDeviceProfileExByIP("127.0.0.71") != null));
                Assert.True(WaitUntil(() => Manager.DecoderList.GetDeviceProfileExByIP("127.0.0.1") != null));
                Assert.True(WaitUntil(() => Manager.CameraList.GetCount() > 0));
                // After the first entries appear, a further wait and pump let late or repeated
                // reports land, so the exact counts below also show that repeats are merged.
                Thread.Sleep(300);
                UiThread.Pump();

                var sdkDecoder = Manager.DecoderList.GetDeviceProfileExByIP("127.0.0.71");
                Assert.Equal("DS-6401HDI-T", sdkDecoder.DeviceModel);
                // DeviceId is the part D12345678 taken from inside the serial number, while
                // OldDeviceId keeps the whole serial.
                Assert.Equal("D12345678", sdkDecoder.DeviceId);
                Assert.Equal("DS-6401HDI-T0120200101CCRRD12345678WCVU", sdkDecoder.OldDeviceId);
                // The MAC is stored without its colons.
                Assert.Equal("001122334471", sdkDecoder.MacAddress);
                var decoder4K = Manager.DecoderList.GetDeviceProfileExByIP("127.0.0.1");
                Assert.Equal("VH-DECODER-4K", decoder4K.DeviceModel);
                Assert.Equal(2, Manager.DecoderList.GetCount());
                // The check is at least two, not exactly two, because the event count may exceed
                // the two listed decoders.
                Assert.True(decodersAdded >= 2);

                Assert.Equal(1, Manager.CameraList.GetCount());
                Assert.NotNull(Manager.CameraList.GetDeviceProfileExByIP("127.0.0.72"));
                Assert.Equal("VX-2A-B-IWD", Manager.GetCameraType(StreamModeType.IP, "127.0.0.72"));
            }
            finally
            {
                Manager.AddDecoder -= onDecoder;
            }
        }

        /// <summary>
        /// IP Setup goes through DecoderAccesser, whose wait cursor needs WPF: its calls of
        /// SdkHelper and DorlezoHelper are made here as it makes them.
        /// </summary>
        [Fact]
        public void IpSetup_RefreshListsBothKindsOfDecoderAtTheNewAddress()
        {
            // One SDK decoder at .81. Both decoders are moved to new addresses before the search
            // runs.
            DeviceFile.Use("prod_sname=DS-6401HDI-T;eth_ip=127.0.0.81;eth_mac=00:11:22:33:44:81;eth_subnet=255.0.0.0;sys_serialno=DS-6401HDI-T0120200101CCRRD00000081WCVU;web_port=8000;user=ADMIN;password=1234");
            SdkHelper.Instance.SdkRelease();
            Assert.True(SdkHelper.Instance.VerifyLoginInfo("127.0.0.81", 8000, "ADMIN", "1234"));
            try
            {
                // The SDK decoder moves from .81 to .82 with a /16 mask, and the 4K decoder moves
                // from .1 to .2 with a new gateway. The login at .2 shows that this move took
                // effect.
                Assert.True(SdkHelper.Instance.SetDecoderNetworkSetting(new DecoderNetworkConfig { IpV4 = "127.0.0.82", SubnetIp = "255.255.0.0", Gateway = "127.0.0.1", Dns = "" }));
                DorlezoHelper.Instance.Init("127.0.0.1", "ADMIN", "1234", "VH-DECODER-4K");
                Assert.True(DorlezoHelper.Instance.SetDecoderNetworkSetting(new DecoderNetworkConfig { IpV4 = "127.0.0.2", SubnetIp = "255.255.0.0", Gateway = "127.0.0.250" }));
                Assert.True(DorlezoHelper.Instance.VerifyLoginInfo("127.0.0.2", 80, "ADMIN", "1234"));

                Search(() => Manager.RestartDecoderDetection(IntPtr.Zero, true));

                Assert.True(WaitUntil(() => Manager.DecoderList.GetDeviceProfileExByIP("127.0.0.82") != null));
                Assert.True(WaitUntil(() => Manager.DecoderList.GetDeviceProfileExByIP("127.0.0.2") != null));
                // The mask and gateway are read back from what the search found.
                Assert.Equal("255.255.0.0", Manager.DecoderList.GetDeviceProfileExByIP("127.0.0.82").IPv4SubnetMask);
                Assert.Equal("127.0.0.250", Manager.DecoderList.GetDeviceProfileExByIP("127.0.0.2").IPv4Gateway);
                // The old SDK address must be gone, not listed beside the new one.
                Assert.Null(Manager.DecoderList.GetDeviceProfileExByIP("127.0.0.81"));
            }
            finally
            {
                // The other tests find the 4K decoder at 127.0.0.1.
                DorlezoHelper.Instance.Init("127.0.0.2", "ADMIN", "1234", "VH-DECODER-4K");
                DorlezoHelper.Instance.SetDecoderNetworkSetting(new DecoderNetworkConfig { IpV4 = "127.0.0.1", SubnetIp = "255.0.0.0", Gateway = "127.0.0.254" });
                // Ends the SDK session this test opened.
                SdkHelper.Instance.SdkRelease();
            }
        }

        [Fact]
        public void RecorderServer_IsListedAndItsCamerasRead()
        {
            // There is no Search here: the recorder is expected without any UDP camera reports, so
            // starting detection in the UI context is enough.
            OnUiThread(() => Manager.RestartCameraDetection(IntPtr.Zero, false));

            Assert.True(WaitUntil(() => Manager.HasDvrInList()));
            var recorder = Manager.DvrList.GetDeviceProfileExByIP("127.0.0.1");
            // DeviceId and Port must equal the fixture's recorder name and port.
            Assert.Equal(_devices.Recorder.Name, recorder.DeviceId);
            Assert.Equal(_devices.Recorder.Port, recorder.Port);
            // The server for an RTSP URL is named after the recorder at the URL's address.
            Assert.Equal("Recorder(127.0.0.1)", Manager.GetServerName(StreamModeType.URL, "rtsp://127.0.0.1:554/ch1?stream=1"));

            var cameras = DvrHelper.GetCamerasInfoFromDvr("127.0.0.1", recorder.Port);
            Assert.Equal(new[] { "Entrance", "Parking" }, cameras.Select(c => c.CameraName));
            Assert.Equal(new[] { 1, 2 }, cameras.Select(c => c.Channel));

            // A port where no recorder answers gives an empty list, not an exception.
            Assert.Empty(DvrHelper.GetCamerasInfoFromDvr("127.0.0.1", 1));
        }
    }
}
