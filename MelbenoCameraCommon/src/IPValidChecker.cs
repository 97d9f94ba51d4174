using System.Net.NetworkInformation;

namespace Melbeno.CameraCommon
{
    public static class IPValidChecker
    {
        /// <summary>
        /// True when a host already answers a ping at the address; false when none does or the
        /// address can't be pinged.
        /// </summary>
        public static bool IsIPAddressInUseSync(string ip)
        {
            try
            {
                using (var ping = new Ping())
                {
                    return ping.Send(ip, 1000).Status == IPStatus.Success;
                }
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }
}
