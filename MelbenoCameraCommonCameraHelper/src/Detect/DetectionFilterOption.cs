/*
 * Camera field that a filter rule compares: IPv4 address or device type description.
 */
namespace Melbeno.CameraCommon.CameraHelper.Detect
{
    public enum DetectionFilterOption
    {
        IpAddress = 0,
        CamType = 1
    }
}
