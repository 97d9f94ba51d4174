/*
 * Pending action on a person entry; Edit is the zero value, so it is the default.
 */
namespace Melbeno.CameraCommon.CameraHelper.FaceDetection
{
    public enum OperationType
    {
        Edit,
        Delete
    }
}
