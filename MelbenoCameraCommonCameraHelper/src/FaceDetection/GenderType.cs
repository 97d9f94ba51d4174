/*
 * Person gender; numbering starts at 1, so default(GenderType), which is 0, is none of the named
 * values.
 */
namespace Melbeno.CameraCommon.CameraHelper.FaceDetection
{
    public enum GenderType
    {
        Unknown = 1,
        Male,
        Female
    }
}
