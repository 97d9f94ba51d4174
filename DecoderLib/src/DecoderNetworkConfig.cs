/*
 * Plain holder for a decoder's IPv4 address, subnet, gateway, DNS and whether DHCP is used.
 */
namespace DecoderLib
{
    public class DecoderNetworkConfig
    {
        public string IpV4 { get; set; }

        public string SubnetIp { get; set; }

        public string Gateway { get; set; }

        public string Dns { get; set; }

        public bool UseDhcp { get; set; }
    }
}
