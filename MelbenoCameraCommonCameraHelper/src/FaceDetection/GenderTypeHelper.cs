/*
 * Maps a gender word to GenderType regardless of case; unrecognized text returns the caller's
 * default.
 */
using System;

namespace Melbeno.CameraCommon.CameraHelper.FaceDetection
{
    public class GenderTypeHelper
    {
        public static GenderType Parse(string typeDesc,
           GenderType defaultValue)
        {
            // ToLower uses the current culture, and a null typeDesc throws before the default can
            // apply.
            switch (typeDesc.ToLower())
            {
                case "male":
                    return GenderType.Male;
                case "female":
                    return GenderType.Female;
                case "unknown":
                    return GenderType.Unknown;
                default:
                    return defaultValue;
            }
        }
    }
}
