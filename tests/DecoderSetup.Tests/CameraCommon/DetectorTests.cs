/*
 * Drives the two UDP camera detectors against the device simulator and checks what they raise
 * through IpCameraFound. Each test subscribes a handler that pushes every reported Camera into a
 * ConcurrentQueue, starts the detector and makes the simulator send replies. It then polls that
 * queue with WaitFor and stops the detector in a finally block. UdpCamDetector needs its worker
 * thread ready before OnFoundUdpCamera is called, so WaitUntilWorkerReady waits for it, and
 * DeviceManagerTests reuses that helper.
 */
using System;
using System.Collections.Concurrent;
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
            // xUnit builds a new instance for each test, so every test starts with a plain
            // SynchronizationContext on its thread. That context posts to the thread pool, so work
            // a detector posts to the context it was started in runs without a message loop.
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
        }

        /// <summary>
        /// Polls every 50 ms for up to 10 seconds and returns the first matching camera, or null on
        /// timeout. Enumerating a ConcurrentQueue reads a snapshot, so the detector may keep
        /// enqueueing while this scans.
        /// </summary>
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

        /// <summary>
        /// A reply the detector does take (the decoder's own, DeviceManagerTests) comes last: once
        /// it is reported, the ones before it have been read.
        /// </summary>
        [Fact]
        public void DorlezoDetector_IgnoresWrongLengthAndBadPort()
        {
            var found = new ConcurrentQueue<Camera>();
            var detector = new DorlezoUdpDetector();
            detector.IpCameraFound += (s, e) => found.Enqueue(e.CameraProfile);
            detector.StartDetect();
            try
            {
                // Replies go to every finder on the port; with no address, the program's own
                // finder leaves them out. Each is told by its MAC.
                DecoderAnnouncer.Send(DecoderAnnouncer.BuildReply(new DecoderSettings { Ip = "", Mac = "00:00:00:00:00:21" }).Take(299).ToArray(), 10000);
                // A port that is not a number must make the detector drop this reply, just as the
                // first reply is dropped when cut to 299 bytes.
                DecoderAnnouncer.Send(DecoderAnnouncer.BuildReply(new DecoderSettings { Ip = "", Mac = "00:00:00:00:00:22", HttpPort = "http" }), 10000);
                DecoderAnnouncer.Send(DecoderAnnouncer.BuildReply(new DecoderSettings { Ip = "", Mac = "00:00:00:00:00:23" }), 10000);

                Assert.NotNull(WaitFor(found, c => c.MacAddress == "00:00:00:00:00:23"));
                Assert.DoesNotContain(found, c => c.MacAddress == "00:00:00:00:00:21" || c.MacAddress == "00:00:00:00:00:22");
            }
            finally
            {
                detector.StopDetect();
            }
        }

        [Fact]
        public void DorlezoDetector_DestroyEndsTheListener()
        {
            var found = new ConcurrentQueue<Camera>();
            var detector = new DorlezoUdpDetector();
            detector.IpCameraFound += (s, e) => found.Enqueue(e.CameraProfile);
            detector.StartDetect();
            // Destroy comes straight after StartDetect and before any reply is sent, so the reply
            // below can only be reported if the listener outlived Destroy.
            detector.Destroy();

            DecoderAnnouncer.Send(DecoderAnnouncer.BuildReply(new DecoderSettings { Ip = "", Mac = "00:00:00:00:00:24" }), 10000);
            // When the detector behaves there is no event to wait for, so the test allows a fixed
            // half second for a late report.
            Thread.Sleep(500);
            Assert.DoesNotContain(found, c => c.MacAddress == "00:00:00:00:00:24");
        }

        [Fact]
        public void UdpCamDetector_ReportsASafeModeDeviceOnceWithItsSafeVersion()
        {
            DeviceFile.Use("prod_sname=VX-2A-B-IWD;eth_ip=127.0.0.32;eth_mac=00:11:22:33:44:56;web_port=80;bootmode=safe;safe_ver=V1.0.2;firmware=V2");
            var found = new ConcurrentQueue<Camera>();
            var detector = new UdpCamDetector();
            detector.IpCameraFound += (s, e) => found.Enqueue(e.CameraProfile);
            detector.StartDetect();
            try
            {
                WaitUntilWorkerReady(detector);
                // The same device is reported three times, 100 ms apart, so Assert.Single below
                // shows that repeats are not raised again.
                for (int i = 0; i < 3; i++)
                {
                    detector.OnFoundUdpCamera();
                    Thread.Sleep(100);
                }

                var camera = WaitFor(found, c => c.NetworkConfig.IpAddressV4 == "127.0.0.32");
                Assert.NotNull(camera);
                // The version is safe_ver with (safe) appended, so V1.0.2 becomes V1.0.2(safe),
                // and the firmware value V2 is not used.
                Assert.Equal("V1.0.2(safe)", camera.FirmwareVersion);
                Assert.Single(found);
            }
            finally
            {
                detector.StopDetect();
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
                // Until the deadline the when filter swallows the NullReferenceException and
                // retries after 50 ms. After it, the filter is false and the exception reaches the
                // caller, so the test fails instead of looping forever.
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
