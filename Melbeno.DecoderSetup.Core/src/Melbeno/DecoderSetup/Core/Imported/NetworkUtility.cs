/*
 * Reads and changes the IPv4 settings of local network adapters, and adds small IPv4 helpers and a
 * chunked feed into a Parser. Changes go through WMI Win32_NetworkAdapterConfiguration instances,
 * chosen by their MacAddress with colons removed and IPEnabled true. Reads go through
 * NetworkInterface, and DNS servers come from the Tcpip\Parameters registry key.
 * ChangeLocalIPAddress calls setIP and then polls getIP until the adapter reports the requested
 * address or 90 seconds pass. GetLocalIPs builds the adapter list that callers use, with adapters
 * named like "camera" at the front.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using ATLPARSERLib;
using System.Net.NetworkInformation;

using Microsoft.Win32;
using System.Threading;

using Melbeno.Log;

namespace Melbeno.DecoderSetup.Core.Imported
{
    public class NetworkUtility
    {
        private static readonly ILogger Logger
            = LogService.GetLogger(typeof(NetworkUtility));

        /// <summary>
        /// Chunk size in characters for ChunkParsData. Text shorter than this goes to the parser in
        /// one assignment. Longer text is cut into pieces of at most this length.
        /// </summary>
        public const int STACK_BOUNDARY = 64000;

        public static string FindAFakeIPInSameNetwork(string strOldIP)
        {
            int nLastDotPos = strOldIP.LastIndexOf('.');
            //the last section of IP address
            int iLastSectionValue = Convert.ToInt32(strOldIP.Substring(nLastDotPos + 1));
            // Keeps everything up to and including the last dot. With no dot, nLastDotPos is -1,
            // the prefix is empty and the whole string is read as the number.
            string strNewIPPrepart = strOldIP.Remove(nLastDotPos + 1);
            if (iLastSectionValue > 2)
                strNewIPPrepart += (iLastSectionValue - 1).ToString();
            else
                strNewIPPrepart += "3";

            return strNewIPPrepart;
        }

        /// <summary>
        /// A null sData counts as length 0, so it is assigned through Data as null. DataEnd is
        /// called on both paths, after Data or after the last DataChunk, so the parser is always
        /// told the input is complete.
        /// </summary>
        public static void ChunkParsData(ref Parser pars, string sData)
        {
            int nTotalLength = 0;
            if (sData != null)
                nTotalLength = sData.Length;

            if (nTotalLength < STACK_BOUNDARY)
            {
                pars.Data = sData;
            }
            else
            {
                // Ceiling division gives the number of chunks. For 150000 characters, 150000 /
                // 64000 = 2 and 2 * 64000 = 128000 < 150000, so nCount becomes 3. The chunks are
                // then 64000, 64000 and 22000 characters.
                int nCount = nTotalLength / STACK_BOUNDARY;
                if (nCount * STACK_BOUNDARY < nTotalLength)
                    nCount++;

                for (int i = 0; i < nCount; i++)
                {
                    // Math.Min trims the last chunk to the characters that remain, so Substring
                    // never runs past the end.
                    string subData
                        = sData.Substring(i * STACK_BOUNDARY,
                                          Math.Min(STACK_BOUNDARY,
                                                   sData.Length - i * STACK_BOUNDARY));
                    pars.DataChunk(subData);
                }
            }
            pars.DataEnd();
        }

        private static ulong getIpNum(string ipAddress)
        {
            try
            {
                string[] addressNodes = ipAddress.Split('.');
                ulong node0 = ulong.Parse(addressNodes[0]) << 24;
                ulong node1 = ulong.Parse(addressNodes[1]) << 16;
                ulong node2 = ulong.Parse(addressNodes[2]) << 8;
                ulong node3 = ulong.Parse(addressNodes[3]);
                return node0 + node1 + node2 + node3;
            }
            catch (Exception)
            {
                return 0;
            }
        }


        /// <summary>
        /// Determines whether an IP address is internal or not.
        /// </summary>
        public static bool CheckIPIsInner(string IPAddress, string LanIp, string subnetMask)
        {
            return ((getIpNum(IPAddress) & getIpNum(subnetMask)) == (getIpNum(LanIp) & getIpNum(subnetMask)));
        }


        /// <summary>
        /// Check whether the ip is a valid subnet mask.
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        public static bool CheckIpIsValidSubnetMask(string ip)
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"^(((255\.){3}(255|254|252|248|240|224|192|128|0+))|((255\.){2}(255|254|252|248|240|224|192|128|0+)\.0)|((255\.)(255|254|252|248|240|224|192|128|0+)(\.0+){2})|((255|254|252|248|240|224|192|128|0+)(\.0+){3}))$");
            return regex.IsMatch(ip);
        }

        /// <summary>
        /// Auto-reset event that _TestIP_PingCompleted signals. Each Set releases a single waiter,
        /// and the event then closes again.
        /// </summary>
        static readonly EventWaitHandle TestFinish = new AutoResetEvent(false);
        static int FindFlag { get; set; }
        static bool TestResult { get; set; }

        static object FindFlagLock = new object();

        /// <summary>
        /// GetLocalIPs looks for this word in adapter names, ignoring case, to mark the camera
        /// network.
        /// </summary>
        static string DefaultNetworkName = "camera";

        /// <summary>
        /// TestResult is written before the event is set, so a thread released by TestFinish reads
        /// the value of this ping. A null reply counts as failure.
        /// </summary>
        static void _TestIP_PingCompleted(object sender, PingCompletedEventArgs e)
        {
            TestResult
                = ((e.Reply != null)
                   && (e.Reply.Status == IPStatus.Success));

            TestFinish.Set();
        }

        /// <summary>
        /// The macAddress argument must be in the colon-free form and must match exactly, because
        /// == compares case-sensitively. In DHCP mode only EnableDHCP runs, and the address, mask
        /// and gateway arguments are not used. In static mode EnableStatic runs before SetGateways,
        /// with a single gateway at metric 1. DNS is written in both modes.
        /// </summary>
        public static void SetNetworkInfo(string macAddress,
                                          string ip_address,
                                          string subnet_mask,
                                          string gateway,
                                          bool isDHCP,
                                          bool isDNSDynamic,
                                          string dns1,
                                          string dns2)
        {
            System.Management.ManagementClass managementClasses = new System.Management.ManagementClass("Win32_NetworkAdapterConfiguration");
            System.Management.ManagementObjectCollection managementObjects = managementClasses.GetInstances();
            foreach (System.Management.ManagementObject item in managementObjects)
            {
                // Configurations without a MAC address are skipped before the string operations,
                // since Replace would fail on a null value.
                if (!string.IsNullOrEmpty((string)item["MacAddress"]))
                {
                    string itemMacAddress = item["MacAddress"].ToString().Replace(":", "");
                    if ((bool)item["IPEnabled"] == true && macAddress == itemMacAddress)
                    {
                        try
                        {
                            // Instance a "write" object.
                            System.Management.ManagementBaseObject setIP = item.GetMethodParameters("EnableStatic");
                            if (isDHCP)
                            {
                                item.InvokeMethod("EnableDHCP", null, null);
                            }
                            else
                            {
                                setIP["IPAddress"] = new string[] { ip_address };
                                setIP["SubnetMask"] = new string[] { subnet_mask };
                                item.InvokeMethod("EnableStatic", setIP, null);

                                //Set Gateway
                                System.Management.ManagementBaseObject setGateway = item.GetMethodParameters("SetGateways");
                                setGateway["DefaultIPGateway"] = new string[] { gateway };
                                setGateway["GatewayCostMetric"] = new int[] { 1 };
                                item.InvokeMethod("SetGateways", setGateway, null);
                            }

                            //Set DNS
                            System.Management.ManagementBaseObject setDNS = item.GetMethodParameters("SetDNSServerSearchOrder");
                            if (isDNSDynamic)
                            {
                                // A null search order sends no server list, which leaves DNS to
                                // the dynamic setting.
                                setDNS["DNSServerSearchOrder"] = null;
                            }
                            else
                            {
                                setDNS["DNSServerSearchOrder"] = new string[] { dns1, dns2 };
                            }
                            item.InvokeMethod("SetDNSServerSearchOrder", setDNS, null);

                            // Stops after the first matching configuration. setIP, by contrast,
                            // has no break and changes every match.
                            break;
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true at once when the adapter already has ip_address, compared ignoring case.
        /// Otherwise each loop pass calls setIP again and reads the address back. A thrown
        /// exception is logged and gives false. After 90 seconds without a match the method also
        /// returns false. With isDHCP true, success still needs the DHCP-assigned address to equal
        /// ip_address.
        /// </summary>
        public static bool ChangeLocalIPAddress(string macAddress, string ip_address, string subnet_mask, bool isDHCP)
        {
            AutoWaitCursor.Show();
            Logger.InfoFormat(" ChangeLocalIPAddress macaddress is {0}, ip_address is {1}, subnet_mask is {2}",
                              macAddress, ip_address, subnet_mask);
            string oldIPAddress = getIP(macAddress);
            if (string.Compare(oldIPAddress, ip_address, true) == 0)
            {
                Logger.InfoFormat("string.Compare(oldIPAddress, ip_address, true) == 0  oldIPAddress is {0}, ip_address is {1}",
                                  oldIPAddress, ip_address
                                  );
                return true;
            }

            // Elapsed time is the absolute difference between the start ticks and the latest
            // ticks. It starts at zero, so the loop is entered at least once.
            DateTime startTime = DateTime.Now;
            DateTime endTime = DateTime.Now;
            TimeSpan tmpTimeSpan = new TimeSpan(startTime.Ticks);
            TimeSpan endTimeSpan = new TimeSpan(endTime.Ticks);
            TimeSpan interval = tmpTimeSpan.Subtract(endTimeSpan).Duration();
            
            while (interval.TotalSeconds < 90)
            {
                try
                {

                    setIP(macAddress, ip_address, subnet_mask, isDHCP);
                }
                catch (Exception ex)
                {
                    Logger.Info(ex.Message);
                    return false;
                }
                // getIP returns an empty string while the adapter is down or has no IPv4 address.
                // That reads as a mismatch, so polling continues.
                oldIPAddress = getIP(macAddress);
                if (string.Compare(oldIPAddress, ip_address, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    Logger.InfoFormat("setIP ok  oldIPAddress is {0}, ip_address is {1}",
                                  oldIPAddress, ip_address
                                  );
                    return true;
                }
                else
                {
                    if (string.Compare(oldIPAddress, ip_address, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        // Waits 100 ms between attempts and refreshes the elapsed time that the
                        // while condition checks.
                        Thread.Sleep(100);
                        endTime = DateTime.Now;
                        tmpTimeSpan = new TimeSpan(startTime.Ticks);
                        endTimeSpan = new TimeSpan(endTime.Ticks);
                        interval = tmpTimeSpan.Subtract(endTimeSpan).Duration();
                    }
                    else
                    {
                        Logger.InfoFormat("setIP ok  oldIPAddress is {0}, ip_address is {1}",
                                  oldIPAddress, ip_address
                                  );
                        return true;
                    }
                }
            }
            Logger.InfoFormat("setIP failed  oldIPAddress is {0}, ip_address is {1}",
                                  oldIPAddress, ip_address
                                  );
            return false;
        }

        /// <summary>
        /// Matches interfaces that are up and neither loopback nor tunnel, where
        /// PhysicalAddress.ToString() equals macAddress exactly. That form is uppercase hex without
        /// separators, the same form the WMI-based methods expect. Returns the first IPv4 unicast
        /// address, or an empty string when nothing matches.
        /// </summary>
        private static string getIP(string macAddress)
        {
            NetworkInterface[] fNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface networkinterface in fNetworkInterfaces)
            {
                if (networkinterface.OperationalStatus == OperationalStatus.Up 
                    && networkinterface.NetworkInterfaceType != NetworkInterfaceType.Loopback
                    && networkinterface.NetworkInterfaceType != NetworkInterfaceType.Tunnel
                    && (string.Compare(macAddress, networkinterface.GetPhysicalAddress().ToString()) == 0))
                {
                    IPInterfaceProperties ipProperties = networkinterface.GetIPProperties();

                    foreach (UnicastIPAddressInformation unicastAddress in ipProperties.UnicastAddresses)
                    {
                        if (unicastAddress.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            return unicastAddress.Address.ToString();
                        }
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Keeps Ethernet and Wireless80211 adapters that are up. An exception while reading one
        /// adapter is swallowed by the outer catch, which drops only that adapter from the list.
        /// Camera-named adapters go to the front of the list. With no such adapter, the first entry
        /// is flagged instead.
        /// </summary>
        public static List<NetworkAdapterInfo> GetLocalIPs()
        {

            List<NetworkAdapterInfo> networkPropertyList = new List<NetworkAdapterInfo>();
            NetworkInterface[] fNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface networkinterface in fNetworkInterfaces)
            {
                try
                {
                    if (networkinterface.OperationalStatus != OperationalStatus.Up 
                        || networkinterface.NetworkInterfaceType == NetworkInterfaceType.Loopback
                        || networkinterface.NetworkInterfaceType == NetworkInterfaceType.Tunnel
                        || ((networkinterface.NetworkInterfaceType != NetworkInterfaceType.Ethernet) && (networkinterface.NetworkInterfaceType != NetworkInterfaceType.Wireless80211)))  continue;

                    NetworkAdapterInfo networkPropertyItem = new NetworkAdapterInfo();
                    IPAddress MyIp = null;
                    IPAddress MyMask = null;
                    IPInterfaceProperties ipProperties = networkinterface.GetIPProperties();

                    networkPropertyItem.DeviceName = networkinterface.Name;
                    networkPropertyItem.DeviceDescription = networkinterface.Description;
                    networkPropertyItem.NetworkCategory = networkinterface.NetworkInterfaceType.ToString();

                    // No break here, so the last IPv4 address wins. An adapter with two IPv4
                    // addresses reports the second one, together with that address's mask.
                    foreach (UnicastIPAddressInformation unicastAddress in ipProperties.UnicastAddresses)
                    {
                        if (unicastAddress.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            MyIp = unicastAddress.Address;
                            MyMask = unicastAddress.IPv4Mask;
                        }
                    }

                    networkPropertyItem.IpAddress = MyIp != null ? MyIp.ToString() : string.Empty;
                    networkPropertyItem.SubMask = MyMask != null ? MyMask.ToString() : string.Empty;

                    // Only the first gateway is reported, and an empty string is used when the
                    // adapter has none.
                    IPAddress defaultGatewayIp = ipProperties.GatewayAddresses.Count > 0 ?
                        ipProperties.GatewayAddresses[0].Address : null;
                    networkPropertyItem.GateWay = defaultGatewayIp != null ? defaultGatewayIp.ToString() : string.Empty;
                    networkPropertyItem.PhysicalAddress = networkinterface.GetPhysicalAddress().ToString();

                    // Read some pertinent information.
                    IPv4InterfaceProperties? interfaceProperties = null;
                    // An interface that cannot give IPv4 properties is skipped, not reported with
                    // partial data.
                    try
                    {
                        interfaceProperties = networkinterface.GetIPProperties()?.GetIPv4Properties();
                    }
                    catch    //The network protocol for this interface is not supported.
                    {
                        continue;
                    }

                    if (interfaceProperties == null)
                        continue;

                    networkPropertyItem.DhcpEnabled = interfaceProperties.IsDhcpEnabled;
                    networkPropertyItem.Id = networkinterface.Id;

                    // Adapters without an IPv4 address or a physical address are dropped. Callers
                    // therefore always get both fields filled.
                    if (string.IsNullOrEmpty(networkPropertyItem.IpAddress) || string.IsNullOrEmpty(networkPropertyItem.PhysicalAddress))
                        continue;

                    //get DNS 
                    bool bDynamicDNS = false;
                    string dns1 = string.Empty;
                    string dns2 = string.Empty;
                    // GetDNS is keyed by the interface Id, the same Id set just above. The dynamic
                    // flag it returns is not stored in the entry.
                    GetDNS(networkPropertyItem.Id, out bDynamicDNS, out dns1, out dns2);
                    networkPropertyItem.Dns1 = dns1;
                    networkPropertyItem.Dns2 = dns2;

                    if (networkinterface.Name.ToLower().Contains(NetworkUtility.DefaultNetworkName.ToLower()))
                    {
                        networkPropertyItem.IsInternalNetwork = true;
                        networkPropertyItem.NeedDetect = true;
                        // Inserting at index 0 puts camera adapters first. When several match, the
                        // one found last ends up at index 0.
                        networkPropertyList.Insert(0, networkPropertyItem);
                    }
                    else
                    {
                        networkPropertyList.Add(networkPropertyItem);
                    }
                }
                catch
                {

                }


            }

            // With no name match, the first adapter is flagged: callers take index 0 as the
            // camera network.
            if (networkPropertyList.Count > 0)
            {
                if (!networkPropertyList.Any(networkPropertyItem => networkPropertyItem.IsInternalNetwork))
                {
                    networkPropertyList[0].IsInternalNetwork = true;
                    networkPropertyList[0].NeedDetect = true;
                }
            }

            return networkPropertyList;


        }

        /// <summary>
        /// Same matching rules as SetNetworkInfo, but it only switches to DHCP or sets the static
        /// address and mask. Without a break, every enabled configuration with this MAC is changed.
        /// WMI exceptions propagate, and ChangeLocalIPAddress turns them into false.
        /// </summary>
        private static void setIP(string macAddress, string ip_address, string subnet_mask, bool isDHCP = false)
        {
            System.Management.ManagementClass managementClasses = new System.Management.ManagementClass("Win32_NetworkAdapterConfiguration");
            System.Management.ManagementObjectCollection managementObjects = managementClasses.GetInstances();
            foreach (System.Management.ManagementObject item in managementObjects)
            {
                if (!string.IsNullOrEmpty((string)item["MacAddress"]))
                {
                    string itemMacAddress = item["MacAddress"].ToString().Replace(":", "");
                    if ((bool)item["IPEnabled"] == true && macAddress == itemMacAddress)
                    {
                        try
                        {
                            // Instance a "write" object.
                            System.Management.ManagementBaseObject setIP = item.GetMethodParameters("EnableStatic");
                            if (isDHCP)
                            {
                                item.InvokeMethod("EnableDHCP", null, null);
                            }
                            else
                            {
                                setIP["IPAddress"] = new string[] { ip_address };
                                setIP["SubnetMask"] = new string[] { subnet_mask };
                                item.InvokeMethod("EnableStatic", setIP, null);
                            }
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                    }
                }

            }

        }

        /// <summary>
        /// Replaces the gateway list of each matching configuration with this single gateway at
        /// metric 1, and leaves the address and DNS as they are.
        /// </summary>
        public static void setGateway(string macAddress, string gateway)
        {
            System.Management.ManagementClass managementClasses = new System.Management.ManagementClass("Win32_NetworkAdapterConfiguration");
            System.Management.ManagementObjectCollection managementObjects = managementClasses.GetInstances();
            foreach (System.Management.ManagementObject item in managementObjects)
            {
                if (!string.IsNullOrEmpty((string)item["MacAddress"]))
                {
                    string itemMacAddress = item["MacAddress"].ToString().Replace(":", "");
                    if ((bool)item["IPEnabled"] == true && macAddress == itemMacAddress)
                    {
                        try
                        {
                            //Set Gateway
                            System.Management.ManagementBaseObject setGateway = item.GetMethodParameters("SetGateways");
                            setGateway["DefaultIPGateway"] = new string[] { gateway };
                            setGateway["GatewayCostMetric"] = new int[] { 1 };
                            item.InvokeMethod("SetGateways", setGateway, null);
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                    }
                }

            }

        }

        /// <summary>
        /// For dynamic DNS the adapter switches to DHCP and a null list is sent; otherwise DNS1
        /// then DNS2 are written and the address configuration stays as it is.
        /// </summary>
        public static void setDNS(string macAddress, string DNS1, string DNS2, bool enabledDynamicDNS)
        {
            System.Management.ManagementClass managementClasses = new System.Management.ManagementClass("Win32_NetworkAdapterConfiguration");
            System.Management.ManagementObjectCollection managementObjects = managementClasses.GetInstances();
            foreach (System.Management.ManagementObject item in managementObjects)
            {
                if (!string.IsNullOrEmpty((string)item["MacAddress"]))
                {
                    string itemMacAddress = item["MacAddress"].ToString().Replace(":", "");
                    if ((bool)item["IPEnabled"] == true && macAddress == itemMacAddress)
                    {
                        try
                        {
                            //Set DNS
                            System.Management.ManagementBaseObject setDNS = item.GetMethodParameters("SetDNSServerSearchOrder");
                            // EnableDHCP runs before the null DNS list is sent, so dynamic DNS
                            // also switches the adapter's address to DHCP.
                            if (enabledDynamicDNS)
                            {
                                setDNS["DNSServerSearchOrder"] = null;
                                item.InvokeMethod("EnableDHCP", null, null);
                            }
                            else
                            {
                                setDNS["DNSServerSearchOrder"] = new string[] { DNS1, DNS2 };
                            }

                            item.InvokeMethod("SetDNSServerSearchOrder", setDNS, null);
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Switches both address and DNS to automatic on every matching configuration, calling
        /// EnableDHCP first and then clearing the DNS list with null.
        /// </summary>
        public static void SetDHCP(string macAddress)
        {
            System.Management.ManagementClass managementClasses = new System.Management.ManagementClass("Win32_NetworkAdapterConfiguration");
            System.Management.ManagementObjectCollection managementObjects = managementClasses.GetInstances();
            foreach (System.Management.ManagementObject item in managementObjects)
            {
                if (!string.IsNullOrEmpty((string)item["MacAddress"]))
                {
                    string itemMacAddress = item["MacAddress"].ToString().Replace(":", "");
                    if ((bool)item["IPEnabled"] == true && macAddress == itemMacAddress)
                    {
                        try
                        {
                            //Set DNS
                            System.Management.ManagementBaseObject setDNS = item.GetMethodParameters("SetDNSServerSearchOrder");
                            setDNS["DNSServerSearchOrder"] = null;

                            item.InvokeMethod("EnableDHCP", null, null);
                            item.InvokeMethod("SetDNSServerSearchOrder", setDNS, null);
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// All outputs start as not dynamic and empty. They keep these values when the registry
        /// keys are missing or no Adapters subkey equals id. Comparison uses CompareTo, which is
        /// culture-based and case-sensitive.
        /// </summary>
        public static void GetDNS(string id, out bool bDynamicDNS, out string DNS1, out string DNS2)
        {
            bDynamicDNS = false;
            DNS1 = string.Empty;
            DNS2 = string.Empty;

            RegistryKey myKey = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\Tcpip\\Parameters");
            if (myKey == null) return;

            RegistryKey Adapters = myKey.OpenSubKey("Adapters");
            RegistryKey Interfaces = myKey.OpenSubKey("Interfaces");

            if (Adapters == null) return;


            foreach (string subKeyName in Adapters.GetSubKeyNames())
            {
                if (subKeyName != null
                    && subKeyName.CompareTo(id) == 0
                    && Interfaces != null)
                {
                    RegistryKey subKeyItem = Interfaces.OpenSubKey(subKeyName);
                    if (subKeyItem != null)
                    {
                        // A missing or empty NameServer value means no static servers are set, so
                        // DNS is reported as dynamic and both servers stay empty.
                        string keyItemValue = subKeyItem.GetValue("NameServer")?.ToString();
                        if (string.IsNullOrEmpty(keyItemValue))
                        {
                            bDynamicDNS = true;
                            return;
                        }

                        //Others
                        string[] subKeyItemArray = keyItemValue.Split(',');
                        if (subKeyItemArray != null && subKeyItemArray.Length > 0)
                        {
                            DNS1 = subKeyItemArray[0];

                            if (subKeyItemArray.Length > 1)
                                DNS2 = subKeyItemArray[1];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends one synchronous ping with the default timeout and returns true only on Success.
        /// Exceptions thrown by Send, such as for a null address, reach the caller.
        /// </summary>
        public static bool CheckIPReachability(string ip)
        {
            using (Ping pingSender = new Ping())
            {
                return (pingSender.Send(ip).Status == IPStatus.Success);
            }
        }
    }
}
