/*
 * Holds one network adapter's name, description, category, addressing, gateway, physical address,
 * DNS entries and flags as settable properties with no logic; addresses and masks are plain
 * strings.
 */
using System.Net.NetworkInformation;

namespace Melbeno.DecoderSetup.Core.Imported
{
    public class NetworkAdapterInfo
    {
        public string DeviceName { get; set; }
        public string DeviceDescription { get; set; }
        public string NetworkCategory { get; set; }
        public string IpAddress { get; set; }
        public string SubMask { get; set; }
        public string GateWay { get; set; }
        public string PhysicalAddress { get; set; }
        public bool DhcpEnabled { get; set; }
        public string Id { get; set; }
        public bool IsInternalNetwork { get; set; }
        public bool NeedDetect { get; set; }
        public string Dns1 { get; set; }
        public string Dns2 { get; set; }
    }
}
