/*
 * Holds one device's fields as GetCam reads them from the native library. The MarshalAs sizes
 * describe fixed-length character and array fields, and networks holds MAX_NETWORK entries. GetCam
 * allocates each StringBuilder it uses itself, with the capacity it passes to the native call
 * (info_str gets 2048 there), and fills only networks[0]. Fields it doesn't touch, such as
 * rtsp_port, wwwroot and rack_info, keep their default of 0 or null.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Melbeno.CameraCommon.AdminToolWrapper
{
    public struct DeviceInfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10240)]
        public StringBuilder info_str;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public StringBuilder deviceid;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public StringBuilder device_type;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public StringBuilder device_name;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public StringBuilder boot_mode;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public StringBuilder firmware_version;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public StringBuilder bootloader_version;

        public int rtsp_port;
        public int web_port;
        public int eth_count;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = AdminToolHeader.MAX_NETWORK, ArraySubType = UnmanagedType.I1)]
        public NetworkInfo[] networks;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public StringBuilder sys_serialno;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public StringBuilder description;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public StringBuilder wwwroot;

        public int uptime;
        public int rev;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public StringBuilder rack_info;
    }
}
