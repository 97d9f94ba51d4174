// Stand-in for a recorder server on the network, on this machine only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ATLPARSERLib;
using ATLREQUESTLib;

namespace DeviceSimulator
{
    /// <summary>
    /// A recorder server: answers the finder's "VGLAD_C|IP_Request" on UDP 4111 with
    /// "VGLAD_S|name|port" to port 4112, a broadcast from the server's own address, which the
    /// finder takes as the recorder's address. It answers the TCP requests of the recorder client
    /// library ("[[length]]" and the request's "key=value" lines; the reply is "key=value" lines,
    /// then the server closes) from its own camera list and user.
    /// </summary>
    public class RecorderServer : IDisposable
    {
        public class RecorderCamera
        {
            public string Name;
            public bool Active;
            public bool Capturing;
            public int CameraType;
            public bool Enabled;
            public string IpAddress;
            public string Username;
            public string Password;
            public string Url;
            public string SubStreamUrl;
        }

        public const int RequestPort = 4111;
        public const int AnnouncePort = 4112;

        private readonly TcpListener _listener;
        private UdpSearchAnswer _searchAnswer;

        public string Name { get; set; } = "Recorder";
        public string User { get; set; } = "admin";
        public string Password { get; set; } = "admin123";
        public List<RecorderCamera> Cameras { get; } = new List<RecorderCamera>
        {
            new RecorderCamera { Name = "Entrance", Active = true, Capturing = true, CameraType = 5, Enabled = true, IpAddress = "127.0.0.61", Username = "admin", Password = "cam61", Url = "rtsp://127.0.0.61:554/main", SubStreamUrl = "rtsp://127.0.0.61:554/sub" },
            new RecorderCamera { Name = "Parking", Active = true, Capturing = true, CameraType = 5, Enabled = false, IpAddress = "127.0.0.62", Username = "", Password = "", Url = "", SubStreamUrl = "" },
            new RecorderCamera { Name = "Spare", Active = false, Capturing = false, CameraType = 5, Enabled = true, IpAddress = "127.0.0.63", Username = "", Password = "", Url = "", SubStreamUrl = "" },
        };

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public RecorderServer(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "RecorderServer" }.Start();
            _searchAnswer = new UdpSearchAnswer(RequestPort, "VGLAD_C|IP_Request", () => ((IPEndPoint)_listener.LocalEndpoint).Address,
                AnnouncePort, () => Encoding.ASCII.GetBytes($"VGLAD_S|{Name}|{Port}"));
        }

        private void Serve()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    using (client)
                    using (var stream = client.GetStream())
                    {
                        var reader = new StreamReader(stream, Encoding.UTF8);
                        var prefix = new char[14];
                        reader.ReadBlock(prefix, 0, prefix.Length);
                        var data = new char[int.Parse(new string(prefix, 2, 10))];
                        reader.ReadBlock(data, 0, data.Length);
                        var request = new Parser();
                        request.Data = new string(data);
                        request.DataEnd();
                        byte[] reply = Encoding.UTF8.GetBytes(Answer(request));
                        stream.Write(reply, 0, reply.Length);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private string Answer(Parser request)
        {
            var reply = new StringBuilder();
            Action<string, object> add = (key, value) => reply.Append(key).Append('=').Append(Request.Escape(value.ToString())).Append('\n');
            switch (request.Field("Command"))
            {
                case "CheckServer":
                case "GetCameraNames":
                    add("camera_count", Cameras.Count);
                    for (int i = 0; i < Cameras.Count; i++)
                    {
                        add($"Channel{i}Name", Cameras[i].Name);
                        add($"Channel{i}Active", Cameras[i].Active ? "True" : "False");
                        add($"Channel{i}Capturing", Cameras[i].Capturing ? "True" : "False");
                    }
                    break;
                case "Login":
                    add("Result", request.Field("UserName") == User && request.Field("Password") == Password ? "OK" : "Fail");
                    break;
                case "GetIPCameraSettings":
                    int index;
                    if (!int.TryParse(request.Field("Camera"), out index) || index < 1 || index > Cameras.Count)
                    {
                        add("Result", "Fail");
                        break;
                    }
                    var camera = Cameras[index - 1];
                    add("Result", "OK");
                    add("CameraType", camera.CameraType);
                    add("Enabled", camera.Enabled ? "True" : "False");
                    add("IPAddress", camera.IpAddress);
                    add("Username", camera.Username);
                    add("Password", camera.Password);
                    add("URL", camera.Url);
                    add("SubStreamURL", camera.SubStreamUrl);
                    break;
                default:
                    add("Result", "Fail");
                    break;
            }
            return reply.ToString();
        }

        public void Dispose()
        {
            _searchAnswer?.Dispose();
            _listener.Stop();
        }
    }
}
