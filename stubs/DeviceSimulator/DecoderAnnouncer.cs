using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DeviceSimulator
{
    /// <summary>
    /// Sends the decoder's 300-byte search reply to 127.0.0.1 on the detector's port, on start and
    /// then every few seconds while it runs.
    /// </summary>
    public class DecoderAnnouncer : IDisposable
    {
        public const int ReplyLength = 300;

        private readonly DecoderSettings _settings;
        private Timer _timer;

        public DecoderAnnouncer(DecoderSettings settings)
        {
            _settings = settings;
        }

        public void Start()
        {
            _timer = new Timer(_ => Announce(), null, 0, 3000);
        }

        public void Announce()
        {
            Send(BuildReply(_settings), _settings.AnnouncePort);
        }

        public static void Send(byte[] reply, int port)
        {
            using (var client = new UdpClient())
            {
                client.Send(reply, reply.Length, new IPEndPoint(IPAddress.Loopback, port));
            }
        }

        /// <summary>
        /// NUL-padded ASCII fields at fixed offsets: ip 110, mask 130, gateway 150, dns 170,
        /// mac 190 (20 bytes each), time port 210, http port 220 (10 bytes each), model 230.
        /// </summary>
        public static byte[] BuildReply(DecoderSettings settings)
        {
            var reply = new byte[ReplyLength];
            Put(reply, 0, 6, "000000");
            Put(reply, 110, 20, settings.Ip);
            Put(reply, 130, 20, settings.SubnetMask);
            Put(reply, 150, 20, settings.Gateway);
            Put(reply, 170, 20, settings.Dns);
            Put(reply, 190, 20, settings.Mac);
            Put(reply, 210, 10, settings.TimePort);
            Put(reply, 220, 10, settings.HttpPort);
            Put(reply, 230, 20, settings.Model);
            return reply;
        }

        private static void Put(byte[] buffer, int offset, int length, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text ?? "");
            Array.Copy(bytes, 0, buffer, offset, Math.Min(bytes.Length, length));
        }

        public void Dispose()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }
}
