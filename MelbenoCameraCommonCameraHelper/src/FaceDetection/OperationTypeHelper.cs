/*
 * Maps "edit" or "delete", in any case, to OperationType; any other text returns defaultValue.
 */
using System;

namespace Melbeno.CameraCommon.CameraHelper.FaceDetection
{
    public class OperationTypeHelper
    {
        public static OperationType Parse(string typeDesc,
            OperationType defaultValue)
        {
            // A null typeDesc throws here, while empty text falls through to the default.
            switch (typeDesc.ToLower())
            {
                case "edit":
                    return OperationType.Edit;
                case "delete":
                    return OperationType.Delete;
                default:
                    return defaultValue;
            }
        }
    }
}
