/*
 * Parses and rewrites camera RTSP URLs purely by string search. The camera kind is recognized by a
 * keyword: "av_stream", "_unicast_" or "channel". Other URLs are treated as DVR server URLs using
 * "stream=1" or "stream=2". IsMainStream, ConvertToMainStream and ConvertToSubStream test the
 * keywords in the same order, so a URL is always judged by the first family it matches.
 * Credentials are handled in two forms: "user:pass@host" and a "?username=...?password=..."
 * suffix.
 */
using System.Net;
using Melbeno.Log;

namespace Melbeno.DecoderSetup.Core
{
    public class UrlHelper
    {
        private static readonly ILogger Logger = LogService.GetLogger();
        private const string RtspHeader = "rtsp://";
        private const string HikKeyWords = "av_stream";
        private const string UdpKeyWords = "_unicast_";
        private const string CproKeyWords = "channel";

        private const string HikMainStreamKey = "main";
        private const string UdpMainStreamKey = "firststream";
        private const string ServerMainStreamKey = "stream=1";

        private const string HikSubStreamKey = "sub";
        private const string UdpSubStreamKey = "secondstream";
        private const string ServerSubStreamKey = "stream=2";

        private const string CproMainStreamKey = "channel1";
        private const string CproSubStreamKey = "channel2";

        /// <summary>
        /// Find the ip address for the specified url or ip.
        /// </summary>
        public static string FindIP(string url)
        {
            // The log entry has credentials stripped first.
            Logger.Info(string.IsNullOrEmpty(url) ? url : RemoveUsernameAndPassword(url));

            if (string.IsNullOrEmpty(url))
            {
                return string.Empty;
            }

            if (!url.Contains(RtspHeader))
            {
                Logger.Info("!url.Contains(RtspHeader)");
                IPAddress ipv4 = null;
                if (IPAddress.TryParse(url, out ipv4))
                {
                    return url;
                }
                else
                {
                    return string.Empty;
                }
            }

            string ip = string.Empty;

            int sign = url.IndexOf("@");
            if (sign < 0)
            {
                //add this parser to support the url without username and password
                sign = 7;
            }
            else
            {
                sign += 1;
            }
            int colon = url.IndexOf(":", sign);
            int oblique = url.IndexOf("/", sign);
            int len = 0;
            if (colon > 0)
            {
                len = colon - sign;
            }
            else if (oblique > 0)
            {
                len = oblique - sign;
            }
            else
            {
                len = url.Length - sign;
            }
            
            if (len > 0 && sign + len <= url.Length)
            {
                ip = url.Substring(sign, len);
            }
            IPAddress ipAddress = null;
            // A host name instead of an address fails this parse and yields an empty string.
            if (IPAddress.TryParse(ip, out ipAddress))
            {
                Logger.Info("FindIP ok" + ip);
                return ip;
            }
            else
            {
                Logger.Info("FindIP failed");
                return string.Empty;
            }
        }
        /// <summary>
        /// Generator the rtsp url.
        /// </summary>
        private static string GeneratorRtspUrl(string username, string password, string ip, NodeType camType, DecoderLib.StreamModeType streamMode)
        {
            // Only IP stream mode produces a URL; any other mode, or a node type other than the
            // three listed, returns an empty string. Each URL points at the main stream and
            // carries the credential suffix.
            if (streamMode == DecoderLib.StreamModeType.IP)
            {
                switch (camType)
                {
                    case NodeType.HikCamera:
                        return string.Format("rtsp://{2}/h264/ch1/main/av_stream?username={0}?password={1}",
                        username, password, ip);
                    case NodeType.UdpCamera:
                        return string.Format("rtsp://{2}/ch0_unicast_firststream?username={0}?password={1}",
                                    username, password, ip);
                    case NodeType.CproCamera:
                        return string.Format("rtsp://{2}/channel1?username={0}?password={1}",
                                    username, password, ip);
                    default:
                        break;
                }
            }

            return string.Empty;
        }

        public static string GeneratorRtspUrl(CameraNode cameraNode)
        {
            return GeneratorRtspUrl(cameraNode.Username, cameraNode.Password, cameraNode.UrlOrIp, cameraNode.Type, cameraNode.IsIp);
        }

        /// <summary>
        /// URLs with the "channel" keyword are not recognized here and return Unknow.
        /// </summary>
        public static NodeType ConvertToType(string url)
        {
            if (url.Contains(HikKeyWords))
            {
                return NodeType.HikCamera;
            }
            else if (url.Contains(UdpKeyWords))
            {
                return NodeType.UdpCamera;
            }
            else
            {
                return NodeType.Unknow;
            }
        }

        /// <summary>
        /// The check order matters: a URL containing "av_stream" is judged only by "main", even if
        /// it also contains "channel". In the last case any URL lacking "stream=2", a bare IP
        /// included, counts as main.
        /// </summary>
        public static bool IsMainStream(string url)
        {
            if (url.Contains(HikKeyWords))
            {
                return url.Contains(HikMainStreamKey);
            }
            else if (url.Contains(UdpKeyWords))
            {
                return url.Contains(UdpMainStreamKey);
            }
            else if (url.Contains(CproKeyWords))
            {
                return url.Contains(CproMainStreamKey);
            }
            else
            {
                return !url.Contains(ServerSubStreamKey);
            }
        }

        public static string ConvertToMainStream(string url)
        {
            if (IsMainStream(url))
            {
                return url;
            }

            if (url.Contains(HikKeyWords))
            {
                // Replace changes every occurrence of the key in the URL, including any inside the
                // credential suffix.
                return url.Replace(HikSubStreamKey, HikMainStreamKey);
            }
            else if (url.Contains(UdpKeyWords))
            {
                return url.Replace(UdpSubStreamKey, UdpMainStreamKey);
            }
            else if (url.Contains(CproKeyWords))
            {
                return url.Replace(CproSubStreamKey, CproMainStreamKey);
            }
            else
            {
                return url.Replace(ServerSubStreamKey, ServerMainStreamKey);
            }
        }

        public static string ConvertToSubStream(string url)
        {
            // Already-sub URLs are returned unchanged, so calling this twice does not alter the
            // result.
            if (!IsMainStream(url))
            {
                return url;
            }

            if (url.Contains(HikKeyWords))
            {
                return url.Replace(HikMainStreamKey, HikSubStreamKey);
            }
            else if (url.Contains(UdpKeyWords))
            {
                return url.Replace(UdpMainStreamKey, UdpSubStreamKey);
            }
            else if (url.Contains(CproKeyWords))
            {
                return url.Replace(CproMainStreamKey, CproSubStreamKey);
            }
            else if (url.Contains(ServerMainStreamKey))
            {
                return url.Replace(ServerMainStreamKey, ServerSubStreamKey);
            }
            else
            {
                //We can't know the sub stream key of unknow url. Just add sub stream key on it.
                return url + "?" + ServerSubStreamKey;
            }
        }

        /// <summary>
        /// Removes the username and password.
        /// </summary>
        public static string RemoveUsernameAndPassword(string url)
        {
            if (!url.Contains(RtspHeader))
            {
                return url;
            }

            int sign = url.IndexOf("@");
            if (sign > 0)
            {
                return RtspHeader + url.Substring(sign + 1);
            }
            else
            {
                sign = url.IndexOf("?username=");
                if (sign > 0)
                {
                    return url.Substring(0, sign);
                }
            }

            return url;
        }

        /// <summary>
        /// Are the camera url or the camera ip.
        /// </summary>
        public static bool IsDvrCameraUrl(string url)
        {
            // Plain IP addresses and "channel" URLs also count as DVR camera URLs.
            return !url.Contains(HikKeyWords) && !url.Contains(UdpKeyWords);
        }

        public static int FindChannelNumber(string iporUrl)
        {
            int retVal = -1;
            if (iporUrl.Contains(HikKeyWords) || iporUrl.Contains(UdpKeyWords))
            {
                return -1;
            }
            else
            {
                if (iporUrl.Contains(ServerMainStreamKey) || iporUrl.Contains(ServerSubStreamKey))
                {
                    int sign = iporUrl.IndexOf("/ch");
                    int sign1 = iporUrl.IndexOf("?stream=");
                    if (sign > 0 && sign1 > sign && int.TryParse(iporUrl.Substring(sign + 3, sign1 - sign - 3), out retVal))
                    {
                        return retVal;
                    }
                }

                int ichSign = iporUrl.IndexOf("/ch");
                if (int.TryParse(iporUrl.Substring(ichSign + 3, iporUrl.Length - ichSign - 3), out retVal))
                {
                    return retVal;
                }
            }

            return -1;
        }

    }
}
