/*
 * Camera whose constructor allocates NetworkConfig so callers can fill it in directly.
 */
namespace Melbeno.CameraCommon.CameraHelper;

public class HikCamera : Camera
{
    public HikCamera()
    {
        NetworkConfig = new NetworkConfigure();
    }
}
