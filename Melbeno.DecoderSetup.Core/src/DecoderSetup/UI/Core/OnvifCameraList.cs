/*
 * Wraps a mutable list of OnvifCamera entries that starts empty.
 */
using System.Collections.Generic;

namespace DecoderSetup.UI.Core
{
    public class OnvifCameraList
    {
        public List<OnvifCamera> CameraList { get; set; } = [];
    }
}
