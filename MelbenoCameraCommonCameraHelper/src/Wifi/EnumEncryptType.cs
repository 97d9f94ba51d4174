/*
 * Wi-Fi cipher choices, each with its display name in a Description attribute.
 */
using System.ComponentModel;

namespace Melbeno.CameraCommon.CameraHelper.Wifi
{
    public enum EnumEncryptType
    {
        [Description("AES")]Aes,
        [Description("TKIP")]Tkip
    }
}
