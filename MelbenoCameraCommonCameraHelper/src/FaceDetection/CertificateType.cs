/*
 * Kind of identity document held for a face-library person, with display descriptions.
 */
using System.ComponentModel;

namespace Melbeno.CameraCommon.CameraHelper.FaceDetection
{
    public enum CertificateType
    {
        [Description("Officer ID")]
        officerID,
        [Description("ID")]
        ID
    }
}
