/*
 * Finds devices on the local IPv4 networks by UDP broadcast on port 10000. StartDetect first
 * starts a long-running task that listens on port 10000 on all interfaces, then sends a fixed
 * search request from the local IPv4 addresses. Each 300-byte reply is cut into fixed-offset ASCII
 * fields, turned into a UdpCamera and announced through IpCameraFound on the synchronization
 * context captured at construction. The listener field is the shared state: StopDetect closes and
 * clears it, which ends the receive loop, while RefreshList only broadcasts again.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Melbeno.CameraCommon.AdminToolWrapper;
using Melbeno.CameraCommon.CameraHelper.Detect;
using Melbeno.Log;

namespace Melbeno.CameraCommon.CameraHelper.Detect
{
    public class DorlezoUdpDetector : ICameraDetector
    {
        public bool IsDisposed = false;
        private static readonly ILogger Logger = LogService.GetLogger();
        /// <summary>
        /// Captures the creating thread's context, and IpCameraFound handlers run on it, so
        /// construct the detector on the thread that should receive the events.
        /// </summary>
        public DorlezoUdpDetector()
        {
            _uiSyncContext = SynchronizationContext.Current;

        }
        private readonly SynchronizationContext _uiSyncContext;
        /// <summary>
        /// Raised once for every accepted reply datagram, with a new GUID each time, so repeated
        /// replies from one device yield repeated events.
        /// </summary>
        public EventHandler<CameraEventArgs>? IpCameraFound;

        public void StartDetect()
        {
            Logger.Info("start");
            // The listener is bound before the broadcast so replies to it can arrive; the bool
            // result isn't checked, so a failed bind still broadcasts.
            StartAutoFindUdpPort();
            BroadcastToDvrsRequestIp();
            Logger.Info("end");
        }

        public void StopDetect()
        {
            // Closing the listener ends the receive loop and frees port 10000 for a later start.
            udpListener?.Close();
            udpListener = null;
        }

        /// <summary>
        /// Shared between StartAutoFindUdpPort, the receive task and StopDetect; null means not
        /// listening.
        /// </summary>
        UdpClient udpListener;
        /// <summary>
        /// Receive overwrites it with each sender's address, which the invalid-port warning logs.
        /// </summary>
        IPEndPoint remoteIpEndPoint;
        public void AddFilterItem(DetectionFilterItem item)
        {

        }

        void BroadcastToDvrsRequestIp()
        {
            try
            {
                // Loopback is added to the resolved host addresses, then only IPv4 addresses are
                // kept.
                List<IPAddress> hostAddresses = new List<IPAddress>(Dns.GetHostAddresses(Dns.GetHostName()));
                hostAddresses.Add(IPAddress.Loopback);
                var ipv4Addresses = hostAddresses.Where(a => a.AddressFamily == AddressFamily.InterNetwork);
                foreach (IPAddress ipaddr in ipv4Addresses)
                {
                    // Each sender shares port 10000 with the listener; any exception ends the
                    // whole loop and is only logged as a warning.
                    using (UdpClient c = new UdpClient())
                    {
                        c.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                        // ReuseAddress lets this bind succeed while the listener holds port 10000;
                        // binding to ipaddr makes that address the request's source.
                        c.Client.Bind(new IPEndPoint(ipaddr, 10000));
                        c.EnableBroadcast = true;
                        // The request is 32 ASCII bytes and is sent twice per address; if it
                        // reaches the listener, the 300-byte check there ignores it.
                        byte[] sendbytes = Encoding.ASCII.GetBytes("DVR search message from CMS     ");
                        c.Send(sendbytes, sendbytes.Length, IPAddress.Broadcast.ToString(), 10000);
                        c.Send(sendbytes, sendbytes.Length, IPAddress.Broadcast.ToString(), 10000);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Warn("BroadcastToDvrsRequestIp" + e.Message);
            }
        }

        bool StartAutoFindUdpPort()
        {

            Action receiveServerInfo = delegate
            {
                // Runs until the listener is cleared or Receive throws; Close in StopDetect makes
                // a blocked Receive throw, which ends the loop through the catch.
                while (true)
                {

                    if (udpListener == null)
                    {
                        break;
                    }
                    byte[] bytes;

                    try
                    {
                        Console.WriteLine("Start receive:");
                        //receive the data sent from (REMOTE_ENDPOINT_IP,REMOTE_ENDPOINT_PORT)
                        bytes = udpListener.Receive(ref remoteIpEndPoint);
                    }
                    catch
                    {
                        Logger.Warn("receiveServerInfo action exception");
                        break;
                    }

                    // Only replies exactly 300 bytes long are parsed, and other datagrams are
                    // dropped silently. Each field is a fixed slice with its NUL padding trimmed,
                    // e.g. ip is bytes 110 to 129 and http_port bytes 220 to 229.
                    if (bytes.Length == 300)
                    {
                        Encoding.ASCII.GetString(bytes, 0, 6).Trim('\0'); // string userid;
                        Encoding.ASCII.GetString(bytes, 100, 1).Trim('\0'); // string backup_dvr;
                        string ip = Encoding.ASCII.GetString(bytes, 110, 20).Trim('\0'); // string ip;
                        string subNet = Encoding.ASCII.GetString(bytes, 130, 20).Trim('\0'); // string subNet;
                        string gate = Encoding.ASCII.GetString(bytes, 150, 20).Trim('\0'); // string gate;
                        string dns = Encoding.ASCII.GetString(bytes, 170, 20).Trim('\0'); // string dns;
                        string mac = Encoding.ASCII.GetString(bytes, 190, 20).Trim('\0'); // string mac
                        string time_port = Encoding.ASCII.GetString(bytes, 210, 10).Trim('\0'); // string time_port;
                        string http_port = Encoding.ASCII.GetString(bytes, 220, 10).Trim('\0'); // string http_port;
                        string model = Encoding.ASCII.GetString(bytes, 230, 20).Trim('\0'); // string model;
                        // Both ports must parse as Int16: text such as "8080" passes, while an
                        // empty field or "40000" skips this reply with a warning. Valid values are
                        // then cast to ushort.
                        if (!Int16.TryParse(time_port, out short timePort) || !Int16.TryParse(http_port, out short httpPort))
                        {
                            Logger.Warn("receiveServerInfo invalid port in reply from " + remoteIpEndPoint);
                            continue;
                        }
                        // Read into a local, so a handler removed between the check and the Post
                        // can't cause a null call.
                        EventHandler<CameraEventArgs>? raiseIpCameraFoundEvent = IpCameraFound;
                        if (raiseIpCameraFoundEvent != null)
                        {
                            // Besides the parsed fields, the credentials, the type description, an
                            // empty serial and Activated are fixed values; DHCP is reported as on
                            // and the time port goes into Port.
                            Camera cam = new UdpCamera
                            {
                                FirmwareVersion = model,
                                UserName = "ADMIN",
                                Password = "Melbeno123"
                            };
                            cam.NetworkConfig.IpAddressV4 = ip;
                            cam.NetworkConfig.SubnetMaskV4 = subNet;
                            cam.NetworkConfig.Port = (ushort)timePort;
                            cam.NetworkConfig.HttpPort = (ushort)httpPort;
                            cam.NetworkConfig.DhcpEnabled = true;
                            cam.NetworkConfig.GatewayV4 = gate;
                            cam.NetworkConfig.MainDns = dns;
                            cam.MacAddress = mac;
                            cam.DeviceTypeDescription = "VH-DECODER-4K";
                            cam.SerialNo = "";
                            cam.Activated = true;
                            // Post queues the handler on the captured context and returns at once,
                            // so this loop keeps receiving.
                            _uiSyncContext.Post(_ => raiseIpCameraFoundEvent(this, new CameraEventArgs(cam, Guid.NewGuid().ToString())), null);
                        }
                    }
                }
            };

            var result = false;
            try
            {
                Logger.Info("Start AutoFindUdpPort");
                // Listens on port 10000 on all interfaces, shared with the senders; if the bind
                // fails the method logs a warning and returns false.
                udpListener = new UdpClient();
                udpListener.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                udpListener.Client.Bind(new IPEndPoint(IPAddress.Any, 10000));
                // Receive needs an endpoint to fill; starting from Any:0 accepts any sender.
                remoteIpEndPoint = new IPEndPoint(IPAddress.Any, 0);
                // LongRunning hints that the blocking loop should get its own thread rather than a
                // pool thread.
                Task.Factory.StartNew(receiveServerInfo, TaskCreationOptions.LongRunning);
                result = true;
            }
            catch (Exception e)
            {
                Logger.Warn("StartAutoFindUdpPort" + e.Message);
                result = false;
            }

            return result;
        }

        public  void RefreshList()
        {
            // Sends the request again without touching the listener; replies are received only
            // while a listener started by StartDetect is running.
            BroadcastToDvrsRequestIp();
        }

        public void Destroy()
        { 
            // Only closes the listener, so StartDetect can be called again afterward.
            StopDetect();
        }
    }
}
