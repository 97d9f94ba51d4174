/*
 * Holds one camera's discovery address, credentials, HTTP and HTTPS ports, authentication outcome
 * flags, and nested network and device information objects that are created with each instance.
 */
namespace DecoderSetup.UI.Core
{
    public class OnvifCamera
    {
        public string Name { get; set; } = "";
        public string DiscoveryIP { get; set; } = "";
        public string UserName { get; set; } = "";
        public string Password { get; set; } = "";
        public bool HTTPS { get; set; }
        public int WebPort { get; set; }
        public int WebPortHTTPS { get; set; }
        public bool AuthFailed { get; set; }
        public bool DefaultAuthAttempted { get; set; }
        public bool DefaultAuthFailed { get; set; }
        public OnvifCameraNetworkInfo NetworkInfo { get; set; } = new OnvifCameraNetworkInfo();
        public OnvifDeviceInformation DeviceInfo { get; set; } = new OnvifDeviceInformation();
        /// <summary>
        /// Starts at -1 while the other int properties start at 0, so an unassigned value differs
        /// from 0.
        /// </summary>
        public int MelbenoIPCamType { get; set; } = -1;
    }
}
