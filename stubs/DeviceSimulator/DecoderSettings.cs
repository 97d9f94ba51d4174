// Stand-in for a VH-DECODER-4K's own settings, shared by its search answer and its HTTP interface.
using System.Collections.Generic;

namespace DeviceSimulator
{
    /// <summary>
    /// What the simulated VH-DECODER-4K reports about itself.
    /// </summary>
    public class DecoderSettings
    {
        public string Ip { get; set; } = "127.0.0.1";
        public string SubnetMask { get; set; } = "255.0.0.0";
        public string Gateway { get; set; } = "127.0.0.254";
        public string Dns { get; set; } = "127.0.0.53";
        public string Mac { get; set; } = "00:1A:2B:3C:4D:5E";
        public string TimePort { get; set; } = "8000";
        public string HttpPort { get; set; } = "80";
        public string Model { get; set; } = "VH-DECODER-4K";

        /// <summary>
        /// The search port: the finder broadcasts its search to UDP 10000 and listens there for
        /// the replies.
        /// </summary>
        public int AnnouncePort { get; set; } = 10000;

        public static DecoderSettings FromValues(IDictionary<string, string> values)
        {
            var settings = new DecoderSettings();
            string value;
            if (values.TryGetValue("ip", out value)) settings.Ip = value;
            if (values.TryGetValue("mask", out value)) settings.SubnetMask = value;
            if (values.TryGetValue("gateway", out value)) settings.Gateway = value;
            if (values.TryGetValue("mac", out value)) settings.Mac = value;
            if (values.TryGetValue("time_port", out value)) settings.TimePort = value;
            if (values.TryGetValue("http_port", out value)) settings.HttpPort = value;
            if (values.TryGetValue("model", out value)) settings.Model = value;
            return settings;
        }
    }
}
