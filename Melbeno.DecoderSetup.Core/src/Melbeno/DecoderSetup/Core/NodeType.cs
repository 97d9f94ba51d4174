/*
 * Maps between NodeType values and the type strings stored in DeviceProfile.DeviceTypeString, and
 * picks a display brand from a type and device ID.
 */
using System;

namespace Melbeno.DecoderSetup.Core
{
    public enum NodeType
    {
        /// <summary>
        /// Unknow is 0, which is both the default of an unset field and the fallback result of
        /// ToType.
        /// </summary>
        Unknow = 0,
        HikCamera,
        UdpCamera,
        Onvif,
        Server,
        CproCamera
    }

    public static class NodeTypeExtensions
    {
        public static string ToIdString(this NodeType camType)
        {
            // Only three types have strings; the rest give an empty string. For those three,
            // ToType turns the string back into the same value.
            switch (camType)
            {
                case NodeType.HikCamera:
                    return "VSX-IP";
                case NodeType.Onvif:
                    return "ONVIF";
                case NodeType.UdpCamera:
                    return "VSX-IP-A";
            }
            return string.Empty;
        }

    }

    public static class NodeTypeConverter
    {
        public static NodeType ToType(string strType)
        {
            // Trimmed and case-insensitive, so " vsx-ip-a " gives UdpCamera. A null strType throws
            // on Trim.
            if (string.Compare("onvif", strType.Trim(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                return NodeType.Onvif;
            }
            else if (string.Compare("VSX-IP", strType.Trim(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                return NodeType.HikCamera;
            }
            else if (string.Compare("VSX-IP-A", strType.Trim(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                return NodeType.UdpCamera;
            }
            else
            {
                return NodeType.Unknow;
            }
        }

        public static string GetBrand(NodeType camType, string deviceId)
        {
            switch (camType)
            {
                case NodeType.HikCamera:

                    return "belbeTec Camera";

                case NodeType.UdpCamera:
                    // UDP cameras get the branded name only when UdpCameraHelper.IsBranded accepts
                    // the deviceId. Onvif, CproCamera and Unknow return an empty string.
                    if (Dvr.SettingsWizard.Core.Detection.UdpCameraHelper.IsBranded(deviceId))
                    {
                        return "belbeTec Camera";
                    }

                    return "UDP Camera";

                case NodeType.Server:
                    return "Server";
                default:
                    return string.Empty;
            }
        }
    }
}
