/*
 * Event payload carrying one face snapshot record, settable after construction.
 */
using System;

namespace Melbeno.CameraCommon.CameraHelper.FaceDetection
{
    public class FaceSnapEventArgs : System.EventArgs
    {
        public FaceSnapEvent FaceData { get; set; }
    }
}
