using System;
using DeviceSimulator;
using Xunit;

namespace DecoderSetup.Tests
{
    /// <summary>
    /// The device simulator's VH-DECODER-4K HTTP interface on 127.0.0.1:80 and its recorder
    /// server, started once for the tests that talk to them.
    /// </summary>
    public class SimulatedDevicesFixture : IDisposable
    {
        public DorlezoHttpDecoder Decoder4K { get; }

        public RecorderServer Recorder { get; }

        public SimulatedDevicesFixture()
        {
            Decoder4K = new DorlezoHttpDecoder(new DecoderSettings());
            Decoder4K.Start();
            Recorder = new RecorderServer(0);
            Recorder.Start();
        }

        public void Dispose()
        {
            Decoder4K.Dispose();
            Recorder.Dispose();
        }
    }

    [CollectionDefinition("Simulated devices")]
    public class SimulatedDevicesCollection : ICollectionFixture<SimulatedDevicesFixture>
    {
    }
}
