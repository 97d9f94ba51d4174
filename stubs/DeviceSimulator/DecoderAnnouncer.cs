// Stand-in for a VH-DECODER-4K's answer to the finder's search on the network, on this machine only.
using System;
using System.Net;
using System.Text;

namespace DeviceSimulator
{
    /// <summary>
    /// Answers each search message on the search port (UDP 10000) with the decoder's 300-byte
    /// reply, built from its settings at that moment, as a broadcast from the decoder's address.
    /// </summary>
    public class DecoderAnnouncer : IDisposable
    {
        public const int ReplyLength = 300;
        public const string SearchMessage = "DVR search message from CMS     ";

        private readonly DecoderSettings _settings;
        private UdpSearchAnswer _searchAnswer;

        public DecoderAnnouncer(DecoderSettings settings)
        {
            _settings = settings;
        }

        public void Start()
        {
            _searchAnswer = new UdpSearchAnswer(_settings.AnnouncePort, SearchMessage, () => IPAddress.Parse(_settings.Ip),
                _settings.AnnouncePort, () => BuildReply(_settings));
        }

        public static void Send(byte[] reply, int port)
        {
            UdpSearchAnswer.Broadcast(IPAddress.Loopback, reply, port);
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
            _searchAnswer?.Dispose();
            _searchAnswer = null;
        }
    }
}
