using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using DeviceSimulator;
using Melbeno.CameraCommon.CameraHelper;
using Melbeno.CameraCommon.CameraHelper.Detect;
using Xunit;

namespace DecoderSetup.Tests.CameraCommon
{
    public class DetectorTests
    {
        public DetectorTests()
        {
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
        }

        internal static Camera WaitFor(ConcurrentQueue<Camera> found, Func<Camera, bool> match)
        {
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (DateTime.UtcNow < deadline)
            {
                var camera = found.FirstOrDefault(match);
                if (camera != null)
                {
                    return camera;
                }
                Thread.Sleep(50);
            }
            return null;
        }

        [Fact]
        public void DorlezoDetector_ReportsDecoderFromReply_IgnoresWrongLengthAndBadPort()
        {
            var found = new ConcurrentQueue<Camera>();
            var detector = new DorlezoUdpDetector();
            detector.IpCameraFound += (s, e) => found.Enqueue(e.CameraProfile);
            detector.StartDetect();
            try
            {
                var shortReply = new DecoderSettings { Ip = "127.0.0.21" };
                DecoderAnnouncer.Send(DecoderAnnouncer.BuildReply(shortReply).Take(299).ToArray(), 10000);
                DecoderAnnouncer.Send(DecoderAnnouncer.BuildReply(new DecoderSettings { Ip = "127.0.0.22", HttpPort = "http" }), 10000);
                var settings = new DecoderSettings { Ip = "127.0.0.23", SubnetMask = "255.255.0.0", Gateway = "127.0.0.1", Mac = "AA:BB:CC:DD:EE:01", TimePort = "8000", HttpPort = "8080" };
                DecoderAnnouncer.Send(DecoderAnnouncer.BuildReply(settings), 10000);

                var camera = WaitFor(found, c => c.NetworkConfig.IpAddressV4 == "127.0.0.23");
                Assert.NotNull(camera);
                Assert.Equal("255.255.0.0", camera.NetworkConfig.SubnetMaskV4);
                Assert.Equal("127.0.0.1", camera.NetworkConfig.GatewayV4);
                Assert.Equal(8000, camera.NetworkConfig.Port);
                Assert.Equal(8080, camera.NetworkConfig.HttpPort);
                Assert.Equal("AA:BB:CC:DD:EE:01", camera.MacAddress);
                Assert.Equal("VH-DECODER-4K", camera.FirmwareVersion);
                Assert.Equal("VH-DECODER-4K", camera.DeviceTypeDescription);
                Assert.DoesNotContain(found, c => c.NetworkConfig.IpAddressV4 == "127.0.0.21" || c.NetworkConfig.IpAddressV4 == "127.0.0.22");
            }
            finally
            {
                detector.StopDetect();
            }
        }

        [Fact]
        public void UdpCamDetector_ReportsEachDeviceOfTheAdminToolOnce()
        {
            string deviceFile = Path.GetTempFileName();
            File.WriteAllLines(deviceFile, new[]
            {
                "prod_sname=DS-6401HDI-T;eth_ip=127.0.0.31;eth_mac=00:11:22:33:44:55;eth_subnet=255.255.255.0;eth_gateway=127.0.0.1;sys_serialno=DS-6401HDI-T0120200101CCRRD12345678WCVU;web_port=8000;bootmode=normal;firmware=V4.1.0",
                "prod_sname=VX-2A-B-IWD;eth_ip=127.0.0.32;eth_mac=00:11:22:33:44:56;web_port=80;bootmode=safe;safe_ver=V1.0.2",
            });
            Environment.SetEnvironmentVariable("IPADMINTOOL_DEVICES", deviceFile);
            var found = new ConcurrentQueue<Camera>();
            var detector = new UdpCamDetector();
            detector.IpCameraFound += (s, e) => found.Enqueue(e.CameraProfile);
            detector.StartDetect();
            try
            {
                WaitUntilWorkerReady(detector);
                for (int i = 0; i < 4; i++)
                {
                    detector.OnFoundUdpCamera();
                    Thread.Sleep(100);
                }

                var decoder = WaitFor(found, c => c.NetworkConfig.IpAddressV4 == "127.0.0.31");
                var camera = WaitFor(found, c => c.NetworkConfig.IpAddressV4 == "127.0.0.32");
                Assert.NotNull(decoder);
                Assert.Equal("DS-6401HDI-T0120200101CCRRD12345678WCVU", decoder.SerialNo);
                Assert.Equal("DS-6401HDI-T", decoder.DeviceTypeDescription);
                Assert.Equal("00:11:22:33:44:55", decoder.MacAddress);
                Assert.Equal("255.255.255.0", decoder.NetworkConfig.SubnetMaskV4);
                Assert.Equal(8000, decoder.NetworkConfig.Port);
                Assert.Equal("V4.1.0", decoder.FirmwareVersion);
                Assert.NotNull(camera);
                Assert.Equal("", camera.SerialNo);
                Assert.Equal("V1.0.2(safe)", camera.FirmwareVersion);
                Assert.Equal(2, found.Count);
            }
            finally
            {
                detector.StopDetect();
                File.Delete(deviceFile);
            }
        }

        /// <summary>
        /// The detector's worker thread builds the library wrapper; RefreshList throws until it has.
        /// </summary>
        internal static void WaitUntilWorkerReady(UdpCamDetector detector)
        {
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (true)
            {
                try
                {
                    detector.RefreshList();
                    return;
                }
                catch (NullReferenceException) when (DateTime.UtcNow < deadline)
                {
                    Thread.Sleep(50);
                }
            }
        }
    }
}
