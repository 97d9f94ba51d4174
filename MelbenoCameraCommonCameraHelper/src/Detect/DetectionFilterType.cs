/*
 * How a rule acts: block on equality, accept on equality, or accept on containment.
 */
namespace Melbeno.CameraCommon.CameraHelper.Detect
{
    public enum DetectionFilterType
    {
        Prevent = 0,
        Require = 1,
        Contain = 2
    }
}
