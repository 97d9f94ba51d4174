namespace Melbeno.CameraCommon.CameraHelper
{
    /// <summary>
    /// A device found on the network; each detector's camera type fills in what its search reply
    /// carries.
    /// </summary>
    public class Camera
    {
        public NetworkConfigure NetworkConfig { get; protected set; }
        public string FirmwareVersion { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string SerialNo { get; set; }
        public string MacAddress { get; set; }
        public string RegistMacAddress { get; set; }
        public string DeviceTypeDescription { get; set; }
        public bool Activated { get; set; }
    }
}
