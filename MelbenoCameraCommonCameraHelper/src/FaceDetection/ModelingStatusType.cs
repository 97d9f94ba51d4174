/*
 * Result of face modeling; success is the zero value, so it is the default.
 */
namespace Melbeno.CameraCommon.CameraHelper.FaceDetection
{
    public enum ModelingStatusType
    {
        success,
        failed,
        none
    }
}
