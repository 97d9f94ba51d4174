using System;
using System.Collections.Generic;

namespace DecoderSetup.UI.Core
{
    /// <summary>
	/// Device information retrieved using Onvif
	/// </summary>
	public class OnvifCameraInfo
    {
        /// <summary>
        /// Camera web access https flag
        /// </summary>
        public bool HTTPS { get; set; }

        /// <summary>
        /// Camera http port
        /// </summary>
        public int WebPort { get; set; }

        /// <summary>
        /// Camera https port
        /// </summary>
        public int WebPortHTTPS { get; set; }

        /// <summary>
        /// Camera authentication failed
        /// </summary>
        /// <value>True if user name and password authentication failed</value>
        public bool AuthFailed { get; set; }

        /// <summary>
        /// Camera network information
        /// </summary>
        public OnvifCameraNetworkInfo NetworkInfo { get; set; } = new OnvifCameraNetworkInfo();

        /// <summary>
        /// Camera device information
        /// </summary>
        public OnvifDeviceInformation DeviceInfo { get; set; } = new OnvifDeviceInformation();

        /// <summary>
        /// Camera media profiles
        /// </summary>
        public List<OnvifProfile> MediaProfiles { get; set; } = [];

        /// <summary>
        /// Camera video sources
        /// </summary>
        public List<OnvifVideoSource> VideoSources { get; set; } = [];

        /// <summary>
        /// Camera capabilities
        /// </summary>
        public OnvifCapabilities Capabilities { get; set; } = new OnvifCapabilities();

        /// <summary>
        /// Defaults to the first member of OnvifRet when nothing assigns it.
        /// </summary>
        public OnvifRet ErrCode { get; set; }
    }

    /// <summary>
    /// Groups the imaging, media and device capability blocks; each starts allocated, so a missing
    /// block reads as unsupported rather than null.
    /// </summary>
    public class OnvifCapabilities
    {
        public OnvifImagingCapabilities Image { get; set; } = new OnvifImagingCapabilities();
        public OnvifMediaCapabilities2 Media2 { get; set; } = new OnvifMediaCapabilities2();
        public OnvifDevicesCapabilities Device { get; set; } = new OnvifDevicesCapabilities();
    }

    /// <summary>
    /// Device capability details: the reported ONVIF version and whether firmware upgrade over HTTP
    /// is offered.
    /// </summary>
    public class OnvifDevicesCapabilities
    {
        public OnvifVersion Version { get; set; } = new OnvifVersion();
        public bool HttpFirmwareUpgrade { get; set; }
    }

    public class OnvifImagingCapabilities
    {
        /// <summary>
        /// False until set, so a camera that never reports imaging support is treated as lacking
        /// it.
        /// </summary>
        public bool Support { get; set; } = false;
    }

    public class OnvifMediaCapabilities2
    {
        /// <summary>
        /// False until set, so media2 counts as unsupported unless it is reported.
        /// </summary>
        public bool Support { get; set; } = false;
    }

    /// <summary>
    /// A Major.Minor version pair; both parts are 0 until filled in.
    /// </summary>
    public class OnvifVersion
    {
        public int Major { get; set; }
        public int Minor { get; set; }
    }

    /// <summary>
    /// Device information
    /// </summary>
    public class OnvifDeviceInformation
    {
        /// <summary>
        /// Camera manufacturer
        /// </summary>
        public string Manufacturer { get; set; } = "";

        /// <summary>
        /// Camera model
        /// </summary>
        public string Model { get; set; } = "";

        /// <summary>
        /// Camera firmware version
        /// </summary>
        public string FirmwareVersion { get; set; } = "";

        /// <summary>
        /// Camera serial number
        /// </summary>
        public string SerialNumber { get; set; } = "";

        /// <summary>
        /// Camera hardware id
        /// </summary>
        public string HardwareId { get; set; } = "";
    }

    /// <summary>
    /// Camera network information
    /// </summary>
    public class OnvifCameraNetworkInfo
    {
        /// <summary>
        /// Camera DHCP flag
        /// </summary>
        public bool DHCP { get; set; }

        /// <summary>
        /// Camera IP Address
        /// </summary>
        public string IP { get; set; } = "";

        /// <summary>
        /// Camera subnet mask
        /// </summary>
        public string SubnetMask { get; set; } = "";

        /// <summary>
        /// Camera gateway
        /// </summary>
        public string Gateway { get; set; } = "";

        /// <summary>
        /// Camera DNS address
        /// </summary>
        public string DNS { get; set; } = "";

        /// <summary>
        /// Camera mac address
        /// </summary>
        public string MAC { get; set; } = "";
    }
}
