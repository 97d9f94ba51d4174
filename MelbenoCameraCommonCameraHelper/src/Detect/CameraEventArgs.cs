/*
 * Event payload pairing a Camera with an item identifier string; the camera is fixed at
 * construction, while ItemGuid stays settable.
 */
using System;

namespace Melbeno.CameraCommon.CameraHelper.Detect
{
    public class CameraEventArgs : EventArgs
    {
        public CameraEventArgs(Camera cameraProfile, string itemGuid)
        {
            this.CameraProfile =cameraProfile;
            this.ItemGuid = itemGuid;
        }
        public Camera CameraProfile { get; private set; }
        public string ItemGuid { get; set; }
    }
}
