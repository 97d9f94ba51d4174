using System;
using DeviceSimulator;
using Xunit;

namespace DecoderSetup.Tests
{
    /// <summary>
    /// The device simulator's VH-DECODER-4K HTTP interface on 127.0.0.1:80, started once for the
    /// tests that talk to it.
    /// </summary>
    public class SimulatedDevicesFixture : IDisposable
    {
        public DorlezoHttpDecoder Decoder4K { get; }

        public SimulatedDevicesFixture()
        {
            Decoder4K = new DorlezoHttpDecoder(new DecoderSettings());
            Decoder4K.Start();
        }

        public void Dispose()
        {
            Decoder4K.Dispose();
        }
    }

    [CollectionDefinition("Simulated devices")]
    public class SimulatedDevicesCollection : ICollectionFixture<SimulatedDevicesFixture>
    {
    }
}
