/*
 * Wi-Fi security modes stored as uint; the nonzero members are single bits, with display names in
 * Description.
 */
using System.ComponentModel;

namespace Melbeno.CameraCommon.CameraHelper.Wifi
{
    public enum EnumSecurityMode : uint
    {
        [Description("Not-encrypted")]NoEncryption = 0,
        [Description("WPA-personal")]WpaPsk = 0x00000002,
        [Description("WPA2-personal")]WPA2_PSK = 0x00000004,
    }
}
