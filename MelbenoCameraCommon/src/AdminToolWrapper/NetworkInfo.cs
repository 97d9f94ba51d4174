/*
 * Holds one network interface's text fields inside DeviceInfo.networks. GetCam fills eth_ip,
 * eth_mac, eth_subnet, eth_gateway and eth_dns of the first element only. All other entries and
 * fields keep their defaults, so their StringBuilders are null and eth_check is 0.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Melbeno.CameraCommon.AdminToolWrapper
{
    public struct NetworkInfo
    {
        public int eth_check;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public StringBuilder eth_ip;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public StringBuilder eth_interface;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public StringBuilder eth_ipmode;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public StringBuilder eth_mac;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public StringBuilder eth_subnet;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public StringBuilder eth_gateway;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public StringBuilder eth_dns;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public StringBuilder web_url;
    }
}
