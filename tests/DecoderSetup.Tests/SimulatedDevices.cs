using System;
using System.IO;
using DeviceSimulator;
using Xunit;

namespace DecoderSetup.Tests
{
    /// <summary>
    /// The device simulator's VH-DECODER-4K (its answer to the finder's search and its HTTP
    /// interface on 127.0.0.1:80) and its recorder server, started once for the tests that talk
    /// to them.
    /// </summary>
    public class SimulatedDevicesFixture : IDisposable
    {
        public DorlezoHttpDecoder Decoder4K { get; }

        public DecoderAnnouncer Decoder4KSearchAnswer { get; }

        public RecorderServer Recorder { get; }

        public SimulatedDevicesFixture()
        {
            var settings = new DecoderSettings { Mac = "00:1A:2B:3C:4D:80" };
            Decoder4K = new DorlezoHttpDecoder(settings);
            Decoder4K.Start();
            Decoder4KSearchAnswer = new DecoderAnnouncer(settings);
            Decoder4KSearchAnswer.Start();
            Recorder = new RecorderServer(0);
            Recorder.Start();
        }

        public void Dispose()
        {
            Decoder4K.Dispose();
            Decoder4KSearchAnswer.Dispose();
            Recorder.Dispose();
        }
    }

    /// <summary>
    /// The device file that the native stand-ins share (IPADMINTOOL_DEVICES). Each test that uses
    /// it writes it anew, so none depends on what another changed.
    /// </summary>
    public static class DeviceFile
    {
        public const string SdkDecoder = "prod_sname=DS-6401HDI-T;eth_ip=127.0.0.1;eth_subnet=255.255.255.0;eth_gateway=127.0.0.254;sys_serialno=DS-6401HDI-T0120200101CCRRD00000001WCVU;web_port=8000;user=ADMIN;password=1234";

        public static void Use(params string[] lines)
        {
            string path = Path.Combine(Path.GetTempPath(), "decoder-setup-devices.txt");
            File.WriteAllLines(path, lines);
            Environment.SetEnvironmentVariable("IPADMINTOOL_DEVICES", path);
        }
    }

    [CollectionDefinition("Simulated devices")]
    public class SimulatedDevicesCollection : ICollectionFixture<SimulatedDevicesFixture>
    {
    }
}
