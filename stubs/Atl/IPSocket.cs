// Stand-in for the maker's COM client library ATLSOCKETLib: one request/reply round trip over TCP
// with a recorder server.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace ATLSOCKETLib
{
    public class IPSocket
    {
        /// <summary>Connect, send and receive timeout, in seconds.</summary>
        public int Timeout { get; set; } = 5;

        /// <summary>
        /// Sends the request text and returns the server's reply, read until the server closes the
        /// connection; "" when the server can't be reached or doesn't answer in time.
        /// </summary>
        public string Connect(string host, int port, string text)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    if (!client.ConnectAsync(host, port).Wait(TimeSpan.FromSeconds(Timeout)))
                    {
                        return "";
                    }
                    client.SendTimeout = client.ReceiveTimeout = Timeout * 1000;
                    using (var stream = client.GetStream())
                    {
                        byte[] request = Encoding.UTF8.GetBytes(text ?? "");
                        stream.Write(request, 0, request.Length);
                        using (var reader = new StreamReader(stream, Encoding.UTF8))
                        {
                            return reader.ReadToEnd();
                        }
                    }
                }
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
