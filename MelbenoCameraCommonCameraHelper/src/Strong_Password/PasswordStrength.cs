/*
 * Ordered strength levels starting at None = 0, so larger numbers mean stronger.
 */
namespace Melbeno.CameraCommon.CameraHelper.Strong_Password
{
    public enum PasswordStrength
    {
        None = 0,
        Poor,
        Week,
        Moderate,
        Strong
    }
}
