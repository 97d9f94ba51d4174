/*
 * Queries a DVR server for its cameras, version and login status, and classifies how each camera's
 * video should be reached. Each public method builds a CRequest with one server command and its
 * parameters, sends the DataEx-framed text through IPSocket.Connect, and passes the reply string
 * to ChunkParsData. Only after that does it read named fields from the parser. GetCamerasFromDVR
 * lists the named channels and then calls GetIpCameraInfoFromDvr once per channel, so one listing
 * costs one extra round trip per camera. That call fills the shared CameraInfoInDvr by ref. The
 * methods share only the static logger; each call creates its own request, socket and parser.
 */
using DecoderSetup.UI.Core;
using System;
using System.Collections.Generic;
using Melbeno.DecoderSetup.Core.Imported;
using Melbeno.Log;
using Melbeno.Utils;

namespace Melbeno.DecoderSetup.Core
{
    /// <summary>
    ///  This class provides mathods of manipulating the dvr.
    /// </summary>
    public class DvrHelper
    {
        /// <summary>
        /// Result of GetIpCameraInfoFromDvr: Disable drops or marks the camera unknown,
        /// ServerDecoder makes GetCamerasFromDVR build the DVR's own RTSP URLs, and CameraDecoder
        /// means camInfo already holds the camera's direct URLs.
        /// </summary>
        public enum CameraConnection
        {
            Disable = 0,
            ServerDecoder = 1,
            CameraDecoder = 2,
        }

        private static readonly ILogger Logger = LogService.GetLogger();
        /// <summary>
        /// Replies of this many characters or more are fed to the parser in pieces of at most this
        /// size, not assigned whole.
        /// </summary>
        public const int StackBoundary = 64000;

        /// <summary>
        /// Get all cameras from DVR.
        /// </summary>
        /// <param name="ip">DVR's IP.</param>
        /// <param name="port">DVR's port.</param>
        /// <returns></returns>
        public static List<CameraInfoInDvr> GetCamerasInfoFromDvr(string ip, int port)
        {
            CRequest builder = new CRequest();
            ATLSOCKETLib.IPSocket socket = new ATLSOCKETLib.IPSocket();
            ATLPARSERLib.Parser parser = new ATLPARSERLib.Parser();
            builder.ServerCommand = ATLREQUESTLib.eCommand.eCheckServer;

            socket.Timeout = 5;

            // DataEx frames the request with its ten-digit length, for example "[[0000000042]]"
            // before 42 characters of data, and the socket's reply string is what gets parsed.
            ChunkParsData(ref parser, socket.Connect(ip, port, builder.DataEx()));
            List<CameraInfoInDvr> arrayCameraNames = new List<CameraInfoInDvr>();
            // An empty reply yields an empty list.
            if (parser.Length > 0)
            {
                // A camera_count that is missing, unparseable or zero falls back to scanning 32
                // channels, so "8" scans channels 0 to 7 and "" scans 0 to 31.
                int nCamCount = NoneExceptionConvert.ToInt32WithDefault(parser.Field("camera_count"), 0) != 0 ? NoneExceptionConvert.ToInt32WithDefault(parser.Field("camera_count", string.Empty), 0) : 32;
                for (int i = 0; i < nCamCount; i++)
                {
                    string cameraName = parser.Field("Channel" + i + "Name");
                    // Only the exact text "True" counts; "true" or "1" leave the camera out.
                    bool cameraActive = (parser.Field("Channel" + i + "Active") == "True");
                    if (cameraName.Length > 0 && cameraActive)
                    {
                        // Channel fields are zero-based but Channel is one-based, so field
                        // Channel0Name becomes Channel 1; Url here is the DVR's IP, not a stream
                        // URL.
                        arrayCameraNames.Add(new CameraInfoInDvr() { Channel = i + 1, CameraName = cameraName, Url = ip });
                    }
                }
            }

            return arrayCameraNames;
        }


        /// <summary>
        /// This function will return the Cpro camera list on the device.
        /// Before we can communicate with Cpro device we need to detect it first.
        /// The DeviceService function can do it.
        /// </summary>
        /// <param name="host"></param>
        /// <param name="port"></param>
        /// <param name="timeoutSeconds"></param>
        public static List<OnvifCamera> GetCproCameraFromDeviceService(string host, int port, int timeoutSeconds = 60)
        {
            CRequest builder = new CRequest();
            ATLSOCKETLib.IPSocket socket = new ATLSOCKETLib.IPSocket();
            ATLPARSERLib.Parser parser = new ATLPARSERLib.Parser();
            builder.ServerCommand = ATLREQUESTLib.eCommand.eOnvifCommand;
            builder.AddParam("Operation", "DetectAllDevices");
            socket.Timeout = timeoutSeconds;

            ChunkParsData(ref parser, socket.Connect(host, port, builder.DataEx()));

            // Any other Result, including an empty field, returns an empty list.
            if (parser.Field("Result") == "OK")
            {
                var ret = new OnvifCameraList();
                try
                {
                    // If the CproDevices JSON fails to deserialize, the exception is swallowed and
                    // the freshly created empty OnvifCameraList is kept. A null result is replaced
                    // the same way.
                    ret = Newtonsoft.Json.JsonConvert.DeserializeObject<OnvifCameraList>(parser.Field("CproDevices"));
                    if (ret == null)
                        ret = new OnvifCameraList();
                }
                catch (Exception)
                {
                }
                return ret.CameraList;
            }
            return new List<OnvifCamera>();
        }

        /// <summary>
        /// Determines whether [is more than version9] [the specified ip].
        /// </summary>
        /// <param name="ip">The ip.</param>
        /// <param name="port">The port.</param>
        /// <returns>
        /// 	<c>true</c> if [is more than version9] [the specified ip]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsMoreThanVersion9(string ip, int port)
        {
            CRequest builder = new CRequest();
            ATLSOCKETLib.IPSocket socket = new ATLSOCKETLib.IPSocket();
            ATLPARSERLib.Parser parser = new ATLPARSERLib.Parser();
            builder.ServerCommand = ATLREQUESTLib.eCommand.eGetServerSettings;
            socket.Timeout = 5;

            ChunkParsData(ref parser, socket.Connect(ip, port, builder.DataEx()));
            string serverVersion = parser.Field("ServerVersion");
            if(!string.IsNullOrEmpty(serverVersion))
            {
                // Only the part before the first dot is compared, so "9.2" and "10.0" both count;
                // a version with no dot is compared whole.
                int dotIndex = serverVersion.IndexOf(".");
                string preVersion = dotIndex < 0 ? serverVersion : serverVersion.Substring(0, dotIndex);
                int ver = 0;
                if (int.TryParse(preVersion, out ver) && ver >= 9)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The caller passes nCamera as the one-based channel. The checks run in a fixed order:
        /// reply status, numeric type, excluded types, Enabled format, server-disabled, loopback
        /// address, blank URL, then RTSP URL. The first one that matches decides the result.
        /// Depending on that branch, camInfo gets a Type, credentials and URLs.
        /// </summary>
        public static CameraConnection GetIpCameraInfoFromDvr(DecoderProperty decoder, string ip, int port, int nCamera, ref CameraInfoInDvr camInfo)
        {
            AutoWaitCursor.Show();
            CRequest builder = new CRequest();
            ATLSOCKETLib.IPSocket socket = new ATLSOCKETLib.IPSocket();
            ATLPARSERLib.Parser parser = new ATLPARSERLib.Parser();

            builder.ServerCommand = ATLREQUESTLib.eCommand.eGetIPCameraSettings;
            builder.AddParam("Camera", nCamera.ToString());
            socket.Timeout = 5;
            ChunkParsData(ref parser, socket.Connect(ip, port, builder.DataEx()));
            if (parser.Field("Result") != "OK")
                return CameraConnection.Disable;


            int type = 0;
            // A non-numeric or missing CameraType disables the camera.
            if (!int.TryParse(parser.Field("CameraType"), out type))
                return CameraConnection.Disable;
            if (type == 68 || type == 37 || type == 71) // VVX Camera or IQeye model not supported
            {
                return CameraConnection.Disable;
            }
            bool enable = false;
            // bool.TryParse accepts "true" or "false" in any letter case; otherwise only "1" and
            // "0" are allowed, and any other value disables the camera.
            if (!bool.TryParse(parser.Field("Enabled"), out enable))
            {
                if (parser.Field("Enabled") != "1" &&
                    parser.Field("Enabled") != "0")
                    return CameraConnection.Disable;
            }

            #region Check if the server disabled this camera
            // A camera switched off on the server is still returned as ServerDecoder, so its
            // stream is taken from the DVR rather than dropped.
            if (parser.Field("Enabled").ToLower() == "false" ||
                parser.Field("Enabled").ToLower() == "0")
            {
                camInfo.Type = NodeType.HikCamera;
                return CameraConnection.ServerDecoder;
            }
            #endregion

            #region Check if the camera type in server is UDP camera.
            string ipAddr = parser.Field("IPAddress");
            // Type 19 reporting a loopback address is also routed through the server, because that
            // address names the server's own host rather than a camera.
            if (type == 19 && ipAddr == "127.0.0.1")
            {
                camInfo.Type = NodeType.HikCamera;
                return CameraConnection.ServerDecoder;
            }
            #endregion

            string username = parser.Field("Username");
            string passWord = parser.Field("Password");
            // Credentials are stored before the URL checks, so camInfo keeps them even when a
            // later branch returns ServerDecoder or Disable.
            camInfo.Username = username;
            camInfo.Password = passWord;

            string url = parser.Field("URL");
            // Trim makes a URL of spaces count as blank; a blank URL on an enabled camera is
            // routed through the server.
            if (string.IsNullOrEmpty(url.Trim()))
            {
                if (parser.Field("Enabled").ToLower() == "true" ||
                    parser.Field("Enabled").ToLower() == "1")
                {
                    camInfo.Type = NodeType.HikCamera;
                    return CameraConnection.ServerDecoder;
                }
            }
            url = url.ToLower().StartsWith("rtsp//") ? url.Insert(4, ":") : url; // Some device return rtsp//ip/ch1
            if (url.IndexOf("rtsp://") > -1 && url.Substring(7).Length > 0)
            {
                camInfo.Type = NodeType.HikCamera;
                // When CheckIPIsInner does not accept the camera's IPAddress for the decoder's
                // IPv4 and SubnetIp, the DVR stream is used and no direct URL is written.
                if (!NetworkUtility.CheckIPIsInner(ipAddr, decoder.IPv4, decoder.SubnetIp))
                {
                    return CameraConnection.ServerDecoder;
                }

                camInfo.Url = string.Format("rtsp://{2}?username={0}?password={1}",username, passWord, url.Substring(7)); // Make the url with username and password
                try
                {
                    // A SubStreamURL shorter than seven characters makes Substring throw; the
                    // exception is only logged, SubStreamUrl keeps its previous value and the
                    // result is still CameraDecoder.
                    camInfo.SubStreamUrl = string.Format("rtsp://{2}?username={0}?password={1}", username, passWord, parser.Field("SubStreamURL").Substring(7));
                }
                catch (Exception e)
                {
                    Logger.Error(e.Message);
                }
                return CameraConnection.CameraDecoder;
            }
            else
            {
                if (type == 22) // UCBLocalCamera
                {
                    //might be a UDP camera use the other one

                    camInfo.Type = NodeType.HikCamera;
                    return CameraConnection.ServerDecoder;
                }
                return CameraConnection.Disable;
            }
        }

        /// <summary>
        /// Returns true only when the reply's Result field is exactly "OK"; a timeout or empty
        /// reply gives false.
        /// </summary>
        public static bool LoginDvr(string username, string password, string ip, int port)
        {
            AutoWaitCursor.Show();
            CRequest builder = new CRequest();
            ATLSOCKETLib.IPSocket socket = new ATLSOCKETLib.IPSocket();
            ATLPARSERLib.Parser parser = new ATLPARSERLib.Parser();
            builder.ServerCommand = ATLREQUESTLib.eCommand.eLogin;
            builder.AddParam("UserName", username);
            builder.AddParam("Password", password);
            builder.AddParam("SkipClientAuditResponse", "1");
            socket.Timeout = 5;
            ChunkParsData(ref parser, socket.Connect(ip, port, builder.DataEx()));
            if (parser.Field("Result") != "OK")
                return false;
            return true;
        }

        public static List<CameraInfoInDvr> GetCamerasFromDVR(DecoderProperty decoder, string username, string ip, int port)
        {
            AutoWaitCursor.Show();
            CRequest builder = new CRequest();
            ATLSOCKETLib.IPSocket socket = new ATLSOCKETLib.IPSocket();
            ATLPARSERLib.Parser parser = new ATLPARSERLib.Parser();
            builder.ServerCommand = ATLREQUESTLib.eCommand.eGetCameraNames;
            builder.AddParam("UserName", username);
            // The listing has a 30-unit socket timeout, against 5 for the single-camera queries it
            // triggers below.
            socket.Timeout = 30;

            ChunkParsData(ref parser, socket.Connect(ip, port, builder.DataEx()));
            List<CameraInfoInDvr> arrayCameraNames = new List<CameraInfoInDvr>();
            if (parser.Length > 0)
            {
                int nCamCount = NoneExceptionConvert.ToInt32WithDefault(parser.Field("camera_count"), 0) != 0 ? NoneExceptionConvert.ToInt32WithDefault(parser.Field("camera_count", string.Empty), 0) : 32;
                for (int i = 0; i < nCamCount; i++)
                {
                    string cameraName = parser.Field("Channel" + i + "Name");
                    // For a channel to count as active, both its Active and its Capturing fields
                    // must be "True". This test is applied only to cameras classified as
                    // ServerDecoder.
                    bool cameraActive = (parser.Field("Channel" + i + "Active") == "True") && (parser.Field("Channel" + i + "Capturing") == "True");
                    if (cameraName.Length > 0)
                    {
                        CameraInfoInDvr camInfo = new CameraInfoInDvr();
                        // The one-based channel is padded to two digits, so channel 0 named "Door"
                        // becomes "01 - Door".
                        camInfo.CameraName = (i + 1).ToString("00") + " - " + cameraName;
                        camInfo.Channel = i + 1;

                        CameraConnection type = GetIpCameraInfoFromDvr(decoder, ip, port, camInfo.Channel, ref camInfo);
                        switch (type)
                        {
                            case CameraConnection.Disable:
                                camInfo.Type = NodeType.Unknow;
                                break;
                            case CameraConnection.ServerDecoder:
                                // The port cycles over 554 to 561: channel 1 gives 554 + (8 % 8) =
                                // 554, channel 2 gives 555, channel 8 gives 561 and channel 9
                                // wraps back to 554.
                                camInfo.SubStreamUrl = "rtsp://" + ip + ":" + (554 + (camInfo.Channel + 7) % 8) + "/ch" + camInfo.Channel + "?stream=2";
                                camInfo.Url = "rtsp://" + ip + ":" + (554 + (camInfo.Channel + 7) % 8) + "/ch" + camInfo.Channel;
                                break;
                            case CameraConnection.CameraDecoder:
                                break;
                            default:
                                break;
                        }
                        // ServerDecoder cameras are listed only when active. Disable and
                        // CameraDecoder cameras are listed whenever they are named, with Disable
                        // ones marked Unknow.
                        if (type == CameraConnection.ServerDecoder)
                        {

                            if (cameraActive)
                            {
                                arrayCameraNames.Add(camInfo);
                            }
                        }
                        else
                        {
                            arrayCameraNames.Add(camInfo);
                        }
                    }
                }
            }

            return arrayCameraNames;
        }

        /// <summary>
        /// Chunk Pars Data.
        /// </summary>
        /// <param name="pars">Pars Data.</param>
        /// <param name="sData">Data.</param>
        public static void ChunkParsData(ref ATLPARSERLib.Parser pars, string sData)
        {
            int nLen = 0;
            if (sData != null)
            {
                nLen = sData.Length;
            }

            // A null reply counts as length 0 and is assigned directly. For 130000 characters,
            // nCount is 130000 / 64000 = 2, and because 128000 < 130000 it rises to 3. That gives
            // chunks of 64000, 64000 and 2000.
            if (nLen < StackBoundary)
            {
                pars.Data = sData;
            }
            else
            {
                int nCount = nLen / StackBoundary;
                if (nCount * StackBoundary < nLen)
                    nCount += 1;
                for (int i = 0; i < nCount; i++)
                {
                    string sValue = sData.Substring(i * StackBoundary, Math.Min(StackBoundary, sData.Length - i * StackBoundary));
                    pars.DataChunk(sValue);
                }
            }
            // DataEnd runs on both paths, after the whole reply has been supplied.
            pars.DataEnd();
        }



    }
}
