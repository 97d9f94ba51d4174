namespace Melbeno.CameraCommon.CameraHelper
{
    /// <summary>
    /// A device's network settings as a detector reports them or as they are to be set.
    /// </summary>
    public class NetworkConfigure
    {
        public string IpAddressV4 { get; set; }
        public string SubnetMaskV4 { get; set; }
        public string GatewayV4 { get; set; }
        public string IpAddressV6 { get; set; }
        public string GatewayV6 { get; set; }
        public string MainDns { get; set; }
        public bool DhcpEnabled { get; set; }
        public ushort Port { get; set; }
        public ushort HttpPort { get; set; }
        public byte Ipv6MaskLen { get; set; }
        public byte[] Reserve { get; set; }
    }
}
