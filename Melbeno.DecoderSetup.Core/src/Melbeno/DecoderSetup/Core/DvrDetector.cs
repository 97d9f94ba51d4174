/*
 * Finds DVRs over UDP. It binds port 4112, runs a background thread that reads replies of the form
 * "VGLAD_S|server|port", and broadcasts "VGLAD_C|IP_Request" to port 4111. Each valid reply
 * becomes a DeviceProfile posted as DvrFound to the SynchronizationContext captured at
 * construction. StartDetection is the entry point: it retries binding the listener, then
 * broadcasts. Dispose closes the listener, which makes the blocked Receive throw and ends the
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Melbeno.Log;

namespace Melbeno.DecoderSetup.Core
{
    public class DvrDetector : IDisposable
    {
        /// <summary>
        /// Set once by Dispose(bool), after which further Dispose calls skip teardown.
        /// </summary>
        public bool IsDisposed;

        private static readonly ILogger Logger = LogService.GetLogger();

        /// <summary>
        /// Shared with the receive thread, which stops when it sees null or when Receive fails
        /// after Close.
        /// </summary>
        private UdpClient? udpListener;

        /// <summary>
        /// Each Receive overwrites this with the sender's endpoint. A DVR's IPv4Address comes from
        /// here, not from the reply text.
        /// </summary>
        private IPEndPoint? remoteIpEndPoint;

        public EventHandler<DeviceProfileEventArgs> DvrFound;

        private readonly SynchronizationContext _uiSyncContext;

        // 构造函数
        public DvrDetector()
        {
            _uiSyncContext = SynchronizationContext.Current; // 获取当前线程的 SynchronizationContext
        }

        ///<summary>
        ///开始探测录像机
        ///启动侦听线程(10次，5秒总时间)
        ///发出初始化请求命令
        ///</summary>
        public void StartDetection()
        {
            Logger.Info("start");
            int count = 0;
            DateTime dt1 = DateTime.Now;
            DateTime dt2 = DateTime.Now;
            TimeSpan ts1 = new TimeSpan(dt1.Ticks);
            TimeSpan ts2 = new TimeSpan(dt2.Ticks);
            TimeSpan ts3 = ts1.Subtract(ts2).Duration();
            // Retries the bind back-to-back, with no delay, until one succeeds, 10 attempts fail,
            // or 5 seconds pass since dt1.
            while (ts3.TotalSeconds < 5 && count < 10)
            {
                if (StartAutoFindUdpPort())
                {
                    break;
                }
                count += 1;
                dt2 = DateTime.Now;
                ts1 = new TimeSpan(dt1.Ticks);
                ts2 = new TimeSpan(dt2.Ticks);
                ts3 = ts1.Subtract(ts2).Duration();
            }
            // The request is broadcast even if every bind attempt failed.
            BroadcastToDvrsRequestIp();
            Logger.Info("end");
        }

        /// <summary>
        /// 开始侦听录像机命令
        /// </summary>
        /// <returns>返回是否开始成功</returns>
        public bool StartAutoFindUdpPort()
        {
            Action receiveServerInfo = () =>
            {
                while (true)
                {
                    // The loop ends when the listener is gone, or when Receive throws because the
                    // socket was closed.
                    if (udpListener is null)
                    {
                        break;
                    }
                    byte[]? requestData = null;
                    try
                    {
                        requestData = udpListener.Receive(ref remoteIpEndPoint);
                    }
                    catch
                    {
                        Logger.Warn("receiveServerInfo action exception");
                        break;
                    }
                    string content = Encoding.ASCII.GetString(requestData);
                    // The pattern needs the "VGLAD_S|" prefix and at least one more '|'. Field 1
                    // becomes DeviceId, and field 2 must parse as an int, otherwise the reply is
                    // ignored. "VGLAD_S|NVR01|8000" gives DeviceId "NVR01" and Port 8000.
                    if (Regex.IsMatch(content, "^VGLAD_S\\|.*\\|.*"))
                    {
                        string server = content.Split('|')[1];
                        string port = content.Split('|')[2];
                        int portNumber = 0;
                        // With no subscriber the reply is read and discarded, which is why
                        // DeviceManager subscribes before starting.
                        if (DvrFound != null)
                        {
                            if (int.TryParse(port, out portNumber))
                            {
                                // Each reply gets a new Guid, so the same DVR answering twice
                                // arrives with two keys, and DeviceManager's IP check keeps only
                                // one.
                                var dvr = new DeviceProfile()
                                {
                                    IPv4Address = remoteIpEndPoint.Address.ToString(),
                                    Port = portNumber,
                                    DeviceId = server,
                                    Guid = Guid.NewGuid().ToString(),
                                };

                                _uiSyncContext.Post(_ =>
                                {
                                    DvrFound(this, new DeviceProfileEventArgs(dvr));

                                }, null); // 发布事件到主线程
                            }
                        }
                    }
                }
            };

            // 最后返回的结果
            bool ret = false;
            // Try catch, 防止侦听线程无法启动的情况
            try
            {
                Logger.Info("Start AutoFindUdpPort");

                remoteIpEndPoint = new IPEndPoint(IPAddress.Any, 4112);
                // Binding fails if another socket still holds port 4112. The catch turns that into
                // false so StartDetection can retry. The receive thread is a background thread, so
                // it does not keep the process alive.
                udpListener = new UdpClient(4112);

                // 侦听录像机发送广播的命令
                new Thread(() => receiveServerInfo()) { IsBackground = true }.Start();

                ret = true;
            }
            catch (Exception ex)
            {
                Logger.Warn("StartAutoFindUdpPort" + ex.Message);
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// 广播探测录像机命令
        /// </summary>
        public void BroadcastToDvrsRequestIp()
        {
            try
            {
                Logger.Info("BroadcastToDvrsRequestIp start");

                // Sends one broadcast per local IPv4 address plus loopback, each from a
                // short-lived socket bound to that address and port 4112. A failure on any address
                // ends the whole loop through the catch.
                List<IPAddress> ipAddresses = new List<IPAddress>(Dns.GetHostAddresses(Dns.GetHostName()));
                ipAddresses.Add(IPAddress.Loopback);

                foreach (var ipAddress in ipAddresses.Where(a => a.AddressFamily == AddressFamily.InterNetwork))
                {
                    using (var udpClient = new UdpClient(new IPEndPoint(ipAddress, 4112)))
                    {
                        udpClient.EnableBroadcast = true;
                        byte[] requestData = Encoding.ASCII.GetBytes("VGLAD_C|IP_Request");
                        udpClient.Send(requestData, requestData.Length, IPAddress.Broadcast.ToString(), 4111);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Warn("BroadcastToDvrsRequestIp" + exception.Message);
            }
        }

        /// <summary>
        /// 资源释放函数
        /// </summary>
        public void Dispose()
        {
            Logger.Info("start");
            Dispose(true);
            GC.SuppressFinalize(this);
            Logger.Info("end");
        }

        /// <summary>
        /// 资深释放函数
        /// </summary>
        private void Dispose(bool disposing)
        {
            Logger.Info("start");
            // The listener is closed only on the Dispose path; the finalizer passes false and
            // skips it.
            if (!IsDisposed)
            {
                if (disposing)
                {
                    // Dispose managed objs
                    if (udpListener != null)
                    {
                        udpListener.Close();
                        udpListener = null;
                    }
                }

                IsDisposed = true;
            }
            Logger.Info("start");
        }

        /// <summary>
        /// 析构函数，启动 Dispose()
        /// </summary>
        ~DvrDetector()
        {
            // Reached only when Dispose was never called, since Dispose suppresses finalization.
            Dispose(false);
        }
    }
}
