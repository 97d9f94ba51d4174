/*
 * Wi-Fi link states numbered from 1, so the zero value names no state.
 */
using System.ComponentModel;

namespace Melbeno.CameraCommon.CameraHelper.Wifi
{
    public enum EnumWifiConnectionStatus
    {
        [Description("Connected")]Connected=1,
        [Description("Unconnected")]Unconnected=2,
        [Description("Connecting")]Connecting=3

    }
}
