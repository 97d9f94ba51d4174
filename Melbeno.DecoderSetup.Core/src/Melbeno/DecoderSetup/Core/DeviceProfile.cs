/*
 * Mutable record for one discovered device. DeviceDetector builds it from camera announcements and
 * DvrDetector from DVR replies, and DeviceProfileCollection stores it under its Guid.
 */
namespace Melbeno.DecoderSetup.Core
{
    public class DeviceProfile
    {
        public string DeviceModel
        {
            get;
            set;
        }

        public string DeviceTypeString
        {
            get;
            set;
        }

        public string IPv4Address
        {
            get;
            set;
        }

        public string IPv4SubnetMask
        {
            get;
            set;
        }

        public string IPv4Gateway
        {
            get;
            set;
        }

        public string MacAddress
        {
            get;
            set;
        }

        public int Port
        {
            // For DVRs, this is the port number parsed from the reply text.
            get;
            set;
        }

        public string FirmwareVersion
        {
            get;
            set;
        }

        public string DefaultUsername
        {
            get;
            set;
        }

        public string DefaultPassword
        {
            get;
            set;
        }

        public string Reserve1
        {
            get;
            set;
        }

        public string Guid
        {
            // Used as the dictionary key in DeviceProfileCollection, so it must be non-null and
            // unique within a list.
            get;
            set;
        }

        public string DeviceId
        {
            get;
            set;
        }

        public bool IsActivated
        {
            get;
            set;
        }

        public string OldDeviceId
        {
            // Holds the full serial when DeviceDetector shortens DeviceId for a decoder; otherwise
            // it stays null.
            get;
            set;
        }
    }
}
