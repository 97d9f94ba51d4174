/*
 * Starts with a fresh NetworkConfigure so detectors can set NetworkConfig fields right after
 * construction.
 */
using Melbeno.CameraCommon.CameraHelper;

namespace Melbeno.CameraCommon
{
    public class UdpCamera : Camera
    {
        public UdpCamera()
        {
            NetworkConfig = new NetworkConfigure();
        }
    }
}
