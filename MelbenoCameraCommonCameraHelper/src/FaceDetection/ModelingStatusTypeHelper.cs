/*
 * Maps a modeling status word to ModelingStatusType regardless of case: "FAILED" gives failed,
 * while "pending" gives defaultValue.
 */
using System;

namespace Melbeno.CameraCommon.CameraHelper.FaceDetection
{
    public class ModelingStatusTypeHelper
    {
        public static ModelingStatusType Parse(string typeDesc,
          ModelingStatusType defaultValue)
        {
            // Lower-casing uses the current culture, and a null typeDesc throws rather than
            // returning the default.
            switch (typeDesc.ToLower())
            {
                case "success":
                    return ModelingStatusType.success;
                case "failed":
                    return ModelingStatusType.failed;
                case "none":
                    return ModelingStatusType.none;
                default:
                    return defaultValue;
            }
        }
    }
}
