// Stand-in for a VH-DECODER-4K's HTTP interface on the network, on this machine only.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace DeviceSimulator
{
    /// <summary>
    /// The VH-DECODER-4K's HTTP interface (/cgi-bin/api/*.cgi) with Basic authentication, keeping
    /// its output resolution, split, 16 camera channels with their titles and user as state, and
    /// its network settings in the DecoderSettings that its search answer reads. It serves on the
    /// settings' address; set_network moves it to the new one. Replies are "key=value" lines.
    /// </summary>
    public class DorlezoHttpDecoder : IDisposable
    {
        public const int ChannelCount = 16;
        private static readonly string[] ChannelFields =
        {
            "cam_type", "rtsp_port", "http_port", "http_type", "model", "ip_addr", "user", "password", "url_main", "url_sub"
        };

        private readonly object _lock = new object();
        private readonly DecoderSettings _settings;
        private HttpListener _listener;
        private readonly Dictionary<int, Dictionary<string, string>> _channels = new Dictionary<int, Dictionary<string, string>>();
        private readonly Dictionary<int, string> _titles = new Dictionary<int, string>();

        public string User { get; private set; } = "ADMIN";
        public string Password { get; private set; } = "1234";
        public int Resolution { get; private set; } = 2;
        public int Split { get; private set; } = 4;
        public string SplitChannels { get; private set; } = "1,2,3,4";

        public DorlezoHttpDecoder(DecoderSettings settings)
        {
            _settings = settings;
            for (int ch = 1; ch <= ChannelCount; ch++)
            {
                // An unused channel points at the decoder's own placeholder address for it.
                SetChannel(ch, "3", "554", "192.168.172.1" + ch.ToString("00"), "", "", "", "");
                _titles[ch] = "cam" + ch;
            }
            SetChannel(1, "2", "8554", "127.0.0.51", "admin", "pass1234", "/stream1", "/stream2");
            _titles[1] = "Front door";
            SetChannel(2, "2", "554", "127.0.0.52", "", "", "/live", "/live2");
        }

        private void SetChannel(int ch, string camType, string rtspPort, string ip, string user, string password, string urlMain, string urlSub)
        {
            _channels[ch] = new Dictionary<string, string>
            {
                ["cam_type"] = camType, ["rtsp_port"] = rtspPort, ["http_port"] = "80", ["http_type"] = "0", ["model"] = "0",
                ["ip_addr"] = ip, ["user"] = user, ["password"] = password, ["url_main"] = urlMain, ["url_sub"] = urlSub
            };
        }

        public void Start()
        {
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://{_settings.Ip}:{_settings.HttpPort}/");
            listener.Start();
            _listener = listener;
            new Thread(() => Serve(listener)) { IsBackground = true, Name = "DorlezoHttpDecoder" }.Start();
        }

        private void Serve(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Answer(context);
                }
                catch (Exception)
                {
                    context.Response.Abort();
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var response = context.Response;
            string body;
            HttpListener moved = null;
            lock (_lock)
            {
                if (!Authorized(context.Request.Headers["Authorization"]))
                {
                    response.StatusCode = 401;
                    response.AddHeader("WWW-Authenticate", "Basic realm=\"decoder\"");
                    response.Close();
                    return;
                }
                string command = context.Request.Url.AbsolutePath.Split('/').Last();
                string ip = _settings.Ip;
                body = Handle(command, HttpUtility.ParseQueryString(context.Request.Url.Query));
                if (_settings.Ip != ip)
                {
                    // The new address serves before this answer goes out; the old one stops after.
                    moved = _listener;
                    Start();
                }
            }
            if (body == null)
            {
                response.StatusCode = 404;
                response.Close();
                return;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            response.ContentType = "text/plain";
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
            moved?.Close();
        }

        private bool Authorized(string header)
        {
            if (header == null || !header.StartsWith("Basic "))
            {
                return false;
            }
            string credentials = Encoding.ASCII.GetString(Convert.FromBase64String(header.Substring(6)));
            return credentials == User + ":" + Password;
        }

        private string Handle(string command, NameValueCollection query)
        {
            switch (command)
            {
                case "get_user.cgi":
                    return $"user0={User}\n";
                case "set_osd.cgi":
                    return "result=ok\n";
                case "get_outres.cgi":
                    return $"res={Resolution}\n";
                case "set_outres.cgi":
                    Resolution = int.Parse(query["res"]);
                    return "result=ok\n";
                case "get_split.cgi":
                    return $"split={Split}\nch={SplitChannels}\n";
                case "set_split.cgi":
                    Split = int.Parse(query["split"]);
                    SplitChannels = query["ch"] ?? "";
                    return "result=ok\n";
                case "get_camport.cgi":
                    var text = new StringBuilder();
                    foreach (var channel in _channels)
                    {
                        foreach (string field in ChannelFields)
                        {
                            text.Append($"ch{channel.Key:00}_{field}={channel.Value[field]}\n");
                        }
                    }
                    return text.ToString();
                case "set_camport.cgi":
                    int ch = int.Parse(query["ch"]);
                    if (!_channels.ContainsKey(ch))
                    {
                        return null;
                    }
                    foreach (string field in ChannelFields)
                    {
                        if (query[field] != null)
                        {
                            _channels[ch][field] = query[field];
                        }
                    }
                    return "result=ok\n";
                case "get_camtitle.cgi":
                    return string.Concat(_titles.Select(t => $"ch{t.Key:00}={t.Value}\n"));
                case "set_camtitle.cgi":
                    _titles[int.Parse(query["ch"])] = query["title"] ?? "";
                    return "result=ok\n";
                case "set_user.cgi":
                    User = query["user"];
                    Password = query["password"];
                    return "result=ok\n";
                case "set_network.cgi":
                    _settings.Ip = query["ip"];
                    _settings.SubnetMask = query["netmask"];
                    _settings.Gateway = query["gateway"];
                    return "result=ok\n";
                default:
                    return null;
            }
        }

        public void Dispose()
        {
            _listener?.Close();
        }
    }
}
