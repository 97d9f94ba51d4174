/*
 * Drives a networked video decoder through HTTP GET calls to its CGI endpoints, each sent with
 * Basic authentication built from the static DecoderIP, Username and Password. Init or a
 * successful VerifyLoginInfo must set these before any other call. LoadDecoderProfile reads the
 * output resolution, the split layout, the camera ports and the titles, parses their key=value
 * text replies, and builds a DecoderProfile with one display channel under key 0 and one camera
 * config per reported channel. SaveDecoderProfile reverses this: it writes the display settings,
 * then sends set_camport and set_camtitle for each dirty camera channel. Every request blocks on
 * .Result, and each method creates its own HttpClient.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Text;
using Melbeno.Log;

namespace DecoderLib
{
      public enum Dorlezo_Model
    {
        ONVIF = 0,
        VISION = 12,
    }
    /// <summary>
    /// Numeric cam_type values sent to set_camport: MANUAL for IP-mode configs, RTSP_URL for
    /// URL-mode configs, NOT_USED to clear a channel.
    /// </summary>
    public enum Dorlezo_Cam_Type
    {
        MANUAL = 1,
        RTSP_URL = 2,
        NOT_USED = 3
    }

    public class DorlezoHelper
    {
        /// <summary>
        /// One channel's settings from the get_camport reply, all kept as raw strings and filled by
        /// position from a group of ten reply lines.
        /// </summary>
        public struct CamerInfo
        {
            public string ch_cam_type;
            public string ch_rtsp_port;
            public string ch_http_port;
            public string ch_http_type;
            public string ch_model;
            public string ch_ip_addr;
            public string ch_user;
            public string ch_password;
            public string ch_url_main;
            public string ch_url_sub;
        }
         
        /// <summary>
        /// Joined with DecoderIP and an endpoint name to form each request URL, except in
        /// VerifyLoginInfo, which writes its own path.
        /// </summary>
        private readonly string HTTPPREFIX = "http://";
        private readonly string APICONSTANTCHARS = "/cgi-bin/api/";
        /// <summary>
        /// Maps the numeric code returned by get_outres to resolution text; GetOutresolution
        /// accepts only codes 0 to 3.
        /// </summary>
        public readonly Dictionary<int, string> Dorlezo_Resolution = new()
        {
            {0, "1280x720"}, {1, "1280x1024"}, {2, "1920x1080"}, {3, "3840x2160"}
        };
        /// <summary>
        /// Kept in the same order as Dorlezo_Resolution, so IndexOf turns text back into the code
        /// for set_outres, e.g. "1920x1080" gives 2.
        /// </summary>
        public readonly List<string> Dorlezo_SupportedResolutions = new()
        {
            "1280x720", "1280x1024", "1920x1080", "3840x2160"
        };
        /// <summary>
        /// Split counts accepted by SaveDisplayChannelConfig; any other layout is sent as 1.
        /// </summary>
        public readonly List<uint> Dorlezo_SupportedSplits = new()
        {
            1,4,6,8,9,10,13,16
        };

        public DorlezoHelper() { }

        /// <summary>
        /// The connection settings below are static, so this instance and any other instance share
        /// the same decoder address and credentials.
        /// </summary>
        public static readonly DorlezoHelper Instance = new DorlezoHelper();

        private static readonly ILogger Logger = LogService.GetLogger();
        /// <summary>
        /// Set by Init, and by VerifyLoginInfo after a successful login; read by every other
        /// request method.
        /// </summary>
        public static string DecoderIP { get; set; }
        public static string Username { get; set; }
        public static string Password { get; set; }
        public static string DeviceModel { get; set; }


        /// <summary>
        /// Needs the connection settings first. If the resolution request fails or returns a code
        /// outside 0 to 3, Resolution is empty. If the layout request fails, LayoutMode is 0.
        /// </summary>
        public DecoderProfile LoadDecoderProfile()
        {
            DecoderProfile profile = new();
            profile.IsDorlezo = true;
            DisplayChannelConfig displayConfig = new DisplayChannelConfig { 
                SupportedResolutions = new()
                {
                    "1280x720", "1280x1024", "1920x1080", "3840x2160"
                },
                Resolution = GetOutresolution(), 
                LayoutMode = GetChannelLayout(),
                ChannelKey =0,
                ChannelName =""
                
            };
            // The display config is stored under key 0, and SaveDisplayChannelConfig reads exactly
            // that key.
            profile.DisplayChannelConfigs.Add(displayConfig.ChannelKey, displayConfig);
            profile.CameraChannelConfigs = new Dictionary<uint, CameraChannelConfigBase>();
            Dictionary<uint, CamerInfo> infos = GetCamPorts();
            Dictionary<uint,string> titles = GetCamTitles();
            
            // Camera configs are created only for channels found in the get_camport reply; titles
            // for other channels are ignored.
            foreach (uint ch in infos.Keys)
            {
                LoadChannelDisplayInfo(ch, ref profile,infos, titles);
            }
            // The device name is fixed here and is not read from the decoder.
            profile.DeviceName = "VH-DECODER-4K";
 
           
            return profile;
        }

        /// <summary>
        /// Stores the connection settings, then sends the fixed OSD settings at once; SetOSD's
        /// result is ignored.
        /// </summary>
        public void Init(string ip, string usr, string pwd, string model)
        {
            DecoderIP = ip;
            Username = usr;
            Password = pwd;
            DeviceModel = model;

            SetOSD();
        }

        /// <summary>
        /// Asks the factory for a URL-mode config, then picks a branch by the mode the returned
        /// object reports. If the factory returns null, the channel is skipped and never added to
        /// the profile.
        /// </summary>
        private void LoadChannelDisplayInfo(uint channelNumber, ref DecoderProfile profile, Dictionary<uint, CamerInfo> AllCameraInfo, Dictionary<uint, string> titles)
        {
            var config = CameraChannelConfigInstanceFactory.GetCameraChannelConfigInstance((int)StreamModeType.URL);
            if (config == null)
            {
                return;
            }
            if (config.StreamMode() == StreamModeType.IP)
            {
                CameraChannelConfigIpMode ipConfig = (CameraChannelConfigIpMode)config;
                ipConfig.ChannelNumberInCamera = channelNumber.ToString();
                // Falls back to "cam" plus the channel number, e.g. "cam3", when the decoder gave
                // no title.
                ipConfig.Cam = titles.ContainsKey(channelNumber) ? titles[channelNumber] : "cam" + channelNumber.ToString();
                if (AllCameraInfo.ContainsKey(channelNumber))
                {
                    CamerInfo thisChannel = AllCameraInfo[channelNumber];
                    // short.Parse throws on a non-numeric port; nothing here catches it, so the
                    // exception leaves LoadDecoderProfile.
                    ipConfig.Port = short.Parse(thisChannel.ch_rtsp_port);
                    ipConfig.Username = thisChannel.ch_user;
                    ipConfig.Password = thisChannel.ch_password;
                    // A channel still at its default address gets an empty address. Otherwise an
                    // RTSP URL is built, leaving the port out when it is 554. "%26" is turned back
                    // into "&" to undo GetStreamUrl's encoding.
                    ipConfig.IpAddress = IsDefaultIP(thisChannel.ch_ip_addr, channelNumber) ? "" : ipConfig.Port == 554 ? $"rtsp://{thisChannel.ch_ip_addr}{thisChannel.ch_url_main.Replace("%26", "&")}" : $"rtsp://{thisChannel.ch_ip_addr}:{thisChannel.ch_rtsp_port}{thisChannel.ch_url_main.Replace("%26", "&")}";
                 }

            }
            if(config.StreamMode() == StreamModeType.URL)
            {
                CameraChannelConfigUrlMode urlConfig = (CameraChannelConfigUrlMode)config;
                urlConfig.Cam = titles.ContainsKey(channelNumber) ? titles[channelNumber] : "cam" + channelNumber.ToString();
                if (AllCameraInfo.ContainsKey(channelNumber))
                {
                    CamerInfo thisChannel = AllCameraInfo[channelNumber];
                    urlConfig.Url = IsDefaultIP(thisChannel.ch_ip_addr, channelNumber) ? "" : IsAnalogCamera(thisChannel, channelNumber) ? $"rtsp://{thisChannel.ch_ip_addr}:{thisChannel.ch_rtsp_port}{thisChannel.ch_url_main.Replace("%26", "&")}" : $"rtsp://{thisChannel.ch_ip_addr}:{thisChannel.ch_rtsp_port}{thisChannel.ch_url_main.Replace("%26", "&")}?username={thisChannel.ch_user}?password={thisChannel.ch_password}";
                    // Same rule as the main URL, applied to the sub-stream path.
                    urlConfig.SubUrl = IsDefaultIP(thisChannel.ch_ip_addr, channelNumber) ? "" : IsAnalogCamera(thisChannel, channelNumber) ? $"rtsp://{thisChannel.ch_ip_addr}:{thisChannel.ch_rtsp_port}{thisChannel.ch_url_sub.Replace("%26", "&")}" : $"rtsp://{thisChannel.ch_ip_addr}:{thisChannel.ch_rtsp_port}{thisChannel.ch_url_sub.Replace("%26", "&")}?username={thisChannel.ch_user}?password={thisChannel.ch_password}";

                }

            }
            config.ChannelNumber = channelNumber;
            profile.CameraChannelConfigs.Add(channelNumber, config);
        }

        /// <summary>
        /// Builds a fixed address prefix followed by the channel number padded to two digits and
        /// compares it exactly with ip: channel 5 appends "05", channel 12 appends "12".
        /// SaveCameraChannelConfig writes this same address when it clears a channel, so a cleared
        /// channel reads back as empty.
        /// </summary>
        private bool IsDefaultIP(string ip, uint ch)
        {
            string defaultIP = "192.168.172.1";
            
            return ((ch < 10) ? defaultIP + "0" + ch.ToString() : defaultIP + ch.ToString()).Equals(ip);
            
        }

        /// <summary>
        /// Returns an empty string on a failed request, an empty reply, or a code that does not
        /// parse or lies outside 0 to 3.
        /// </summary>
        private string GetOutresolution()
        {
            string sRes = string.Empty;

            try
            {
                // 사용자 이름과 비밀번호를 Base64로 인코딩
                HttpClient client = new HttpClient();
                string authHeader = Convert.ToBase64String(Encoding.ASCII.GetBytes($"{Username}:{Password}"));
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", authHeader);

                // GET 요청 URL
                string apiUrl = $"{HTTPPREFIX}{DecoderIP}{APICONSTANTCHARS}get_outres.cgi";

                // GET 요청 보내기
                HttpResponseMessage response = client.GetAsync(apiUrl).Result;

                // 응답 확인
                if (response.IsSuccessStatusCode)
                {
                    string content = response.Content.ReadAsStringAsync().Result;
                    if (!string.IsNullOrEmpty(content))
                    {
                        short resolution;
                        // Takes the text after the last '=' of the reply, e.g. "res=2" gives 2 and
                        // then "1920x1080". short.TryParse accepts surrounding whitespace such as
                        // a trailing newline.
                        if(short.TryParse(content.Split('=').ToList().Last(), out resolution) && resolution >= 0 && resolution <= 3)
                        {
                            sRes = Dorlezo_Resolution[resolution];
                        }
                        
                    }
                }
                else
                {
                    Console.WriteLine($"Request failed with status code: {response.StatusCode}");
                }
            }
            catch (AggregateException ex)
            {
                Console.WriteLine("Request error: " + ex.Message);
            }
            return sRes;
        }

        /// <summary>
        /// True only when user and password are both empty strings and the address is not the
        /// channel's default; a null credential makes it false.
        /// </summary>
        private bool IsAnalogCamera(CamerInfo cam, uint ch)
        {
            return cam.ch_user == "" && cam.ch_password == "" && !IsDefaultIP(cam.ch_ip_addr, ch);
        }

        /// <summary>
        /// Parses each non-empty reply line into a channel number and a title. On a failed request
        /// or an empty reply, the result is empty.
        /// </summary>
        private Dictionary<uint,string> GetCamTitles()
        {
            var result = new Dictionary<uint, string>();

            try
            {
                // 사용자 이름과 비밀번호를 Base64로 인코딩
                HttpClient client = new HttpClient();
                string authHeader = Convert.ToBase64String(Encoding.ASCII.GetBytes($"{Username}:{Password}"));
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", authHeader);

                // GET 요청 URL
                string apiUrl = $"{HTTPPREFIX}{DecoderIP}{APICONSTANTCHARS}get_camtitle.cgi";

                // GET 요청 보내기
                HttpResponseMessage response = client.GetAsync(apiUrl).Result;

                // 응답 확인
                if (response.IsSuccessStatusCode)
                {
                    string content = response.Content.ReadAsStringAsync().Result;
                    if (!string.IsNullOrEmpty(content))
                    {
                        foreach(var valueTxt in content.Split('\n').ToList().Where(r => r.Length > 0).ToList())
                        {
                            int index = valueTxt.IndexOf('=');
                            if(index >=0)
                            {
                                // The key is the text between the first two characters and the
                                // first '=', e.g. "xx3=Lobby" gives 3 mapped to "Lobby". A
                                // non-numeric key throws FormatException, which the
                                // AggregateException handler does not catch. A repeated key keeps
                                // the last title.
                                uint key = uint.Parse(valueTxt.Substring(2, index - 2));
                                result[key] = valueTxt.Substring(index + 1);
                            }
                        }

                        return result;
                    } 
                }
                else
                {
                    Console.WriteLine($"Request failed with status code: {response.StatusCode}");
                }
            }
            catch (AggregateException ex)
            {
                Console.WriteLine("Request error: " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Returns 0 when the request fails or the reply is empty.
        /// </summary>
        private uint GetChannelLayout()
        {
            uint layout = 0;
            try
            {
                HttpClient client = new HttpClient();
                string authHeader = Convert.ToBase64String(Encoding.ASCII.GetBytes($"{Username}:{Password}"));
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", authHeader);

                // GET 요청 URL
                string apiUrl = $"{HTTPPREFIX}{DecoderIP}{APICONSTANTCHARS}get_split.cgi";
                HttpResponseMessage response = client.GetAsync(apiUrl).Result;
                // 응답 확인
                if (response.IsSuccessStatusCode)
                {
                    string content = response.Content.ReadAsStringAsync().Result;
                    if (!string.IsNullOrEmpty(content))
                    {
                        // Uses the first line that contains "split=" in any letter case and parses
                        // its value, e.g. "split=9" gives 9. If no such line exists,
                        // FirstOrDefault yields null and the next Split throws.
                        layout = uint.Parse(content.Split('\n').ToList().Where(l => l.ToLower().Contains("split=")).ToList().FirstOrDefault().Split('=')[1]);
                    }
                }
            }
            catch (AggregateException ex)
            {
                Console.WriteLine("Request error: " + ex.Message);
            }

            return layout;
        }

        /// <summary>
        /// Returns an empty dictionary unless the non-empty reply lines come in whole groups of
        /// ten. Each group of ten describes one channel.
        /// </summary>
        public Dictionary<uint,CamerInfo> GetCamPorts()
        {
            Dictionary<uint, CamerInfo> allCameraInfo = new Dictionary<uint, CamerInfo>();
            string content = string.Empty;
            try
            {
                // 사용자 이름과 비밀번호를 Base64로 인코딩
                HttpClient client = new HttpClient();
                string authHeader = Convert.ToBase64String(Encoding.ASCII.GetBytes($"{Username}:{Password}"));
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", authHeader);
                 
                // GET 요청 URL
                string apiUrl = $"{HTTPPREFIX}{DecoderIP}{APICONSTANTCHARS}get_camport.cgi";

                // GET 요청 보내기
                HttpResponseMessage response = client.GetAsync(apiUrl).Result;

                // 응답 확인
                if (response.IsSuccessStatusCode)
                {
                    content = response.Content.ReadAsStringAsync().Result;
                    Console.WriteLine(content); 
                    if (!string.IsNullOrEmpty(content))
                    {
                        List<string> lines = content.Split('\n').ToList().Where(r => r.Length > 0).ToList();
                        // A line count that is not a multiple of ten discards the whole reply, not
                        // just the incomplete group.
                        if(lines.Count > 0 && lines.Count % 10 == 0)
                        {
                            for (var i = 0; i < lines.Count; i += 10)
                            {
                                List<string> camGroup =  lines.GetRange(i, 10);
                                // The channel number is the part of the group's first line before
                                // the first '_', minus its first two characters, e.g.
                                // "xx4_cam_type=2" gives 4.
                                uint ch_number = uint.Parse(camGroup[0].Split('_')[0].Substring(2));
                                // Values are taken by position in the group, not by key name, so
                                // the lines must come in this exact order. Each value is the text
                                // after its line's first '='.
                                string ch_cam_type = camGroup[0].Substring(camGroup[0].IndexOf('=')+1);
                                string ch_rtsp_port = camGroup[1].Substring(camGroup[1].IndexOf('=') + 1);
                                string ch_http_port = camGroup[2].Substring(camGroup[2].IndexOf('=') + 1);
                                string ch_http_type = camGroup[3].Substring(camGroup[3].IndexOf('=') + 1);
                                string ch_model = camGroup[4].Substring(camGroup[4].IndexOf('=') + 1);
                                string ch_ip_addr = camGroup[5].Substring(camGroup[5].IndexOf('=') + 1);
                                string ch_user = camGroup[6].Substring(camGroup[6].IndexOf('=') + 1);
                                string ch_password = camGroup[7].Substring(camGroup[7].IndexOf('=') + 1);
                                string ch_url_main = camGroup[8].Substring(camGroup[8].IndexOf('=') + 1);
                                string ch_url_sub = camGroup[9].Substring(camGroup[9].IndexOf('=') + 1);

                                // If a channel number repeats, the later group replaces the
                                // earlier one.
                                if (allCameraInfo.ContainsKey(ch_number))
                                {
                                    allCameraInfo[ch_number] = new CamerInfo
                                    {
                                        ch_cam_type = ch_cam_type,
                                        ch_rtsp_port = ch_rtsp_port,
                                        ch_http_port = ch_http_port,
                                        ch_http_type = ch_http_type,
                                        ch_model = ch_model,
                                        ch_ip_addr = ch_ip_addr,
                                        ch_user = ch_user,
                                        ch_password = ch_password,
                                        ch_url_main = ch_url_main,
                                        ch_url_sub = ch_url_sub
                                    };
                                }
                                else {
                                    allCameraInfo.Add(ch_number, new CamerInfo
                                    {
                                        ch_cam_type = ch_cam_type,
                                        ch_rtsp_port = ch_rtsp_port,
                                        ch_http_port = ch_http_port,
                                        ch_http_type = ch_http_type,
                                        ch_model = ch_model,
                                        ch_ip_addr = ch_ip_addr,
                                        ch_user = ch_user,
                                        ch_password = ch_password,
                                        ch_url_main = ch_url_main,
                                        ch_url_sub = ch_url_sub
                                    });
                                }
                            }
                        }
                            
                        
                    }
                }
                else
                {
                    Console.WriteLine($"Request failed with status code: {response.StatusCode}");
                }
            }
            catch (AggregateException ex)
            {
                Console.WriteLine("Request error: " + ex.Message);
            }
            return allCameraInfo;
        }

        public bool SaveDecoderProfile(DecoderProfile profile)
        {
            // Uses short-circuit &&, so if the display settings fail to save, no camera channel
            // requests are sent.
            return SaveDisplayChannelConfig(profile) && SaveCameraChannelConfig(profile) && SaveDecoderName(profile);
        }

        /// <summary>
        /// Authenticates with the stored credentials and writes user index 0. The stored Username
        /// and Password are not changed here. Any exception returns false.
        /// </summary>
        public bool ChangePassword(string user, string pwd)
        {
            bool result = false;
            try
            {
                HttpClient client = new HttpClient();
                string authHeader = Convert.ToBase64String(Encoding.ASCII.GetBytes($"{Username}:{Password}"));
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", authHeader);

                // GET 요청 URL
                string apiUrl = $"{HTTPPREFIX}{DecoderIP}{APICONSTANTCHARS}set_user.cgi?index=0&enable=1&user={Uri.EscapeDataString(user ?? string.Empty)}&password={Uri.EscapeDataString(pwd ?? string.Empty)}";
                result = client.GetAsync(apiUrl).Result.IsSuccessStatusCode;
            }
            catch (Exception ex) { }

            return result;
        }

        /// <summary>
        /// Returns false on a failed reply or any exception; SaveCameraChannelConfig does not use
        /// this result.
        /// </summary>
        private bool SaveCamTitle(string ch, string title)
        {
            bool result = false;
            try
            {
                HttpClient client = new HttpClient();
                string authHeader = Convert.ToBase64String(Encoding.ASCII.GetBytes($"{Username}:{Password}"));
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", authHeader);

                // GET 요청 URL
                string apiUrl = $"{HTTPPREFIX}{DecoderIP}{APICONSTANTCHARS}set_camtitle.cgi?ch={ch}&title={Uri.EscapeDataString(title ?? string.Empty)}";
                result = client.GetAsync(apiUrl).Result.IsSuccessStatusCode;
            }
            catch (Exception ex) { }

            return result;
        }

        /// <summary>
        /// Sends requests only for channels marked IsDirty. A failed reply clears the result but
        /// the loop goes on to the remaining channels. An exception returns false and stops the
        /// loop.
        /// </summary>
        public bool SaveCameraChannelConfig(DecoderProfile profile)
        {
            bool result = true;
            try
            {
                HttpClient client = new HttpClient();
                string authHeader = Convert.ToBase64String(Encoding.ASCII.GetBytes($"{Username}:{Password}"));
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", authHeader);

                foreach (uint ch in profile.CameraChannelConfigs.Keys)
                {
                    if (profile.CameraChannelConfigs[ch].IsDirty)
                    {
                        StreamModeType type = profile.CameraChannelConfigs[ch].StreamMode();
                        if (type == StreamModeType.IP)
                        {
                           
                            var onvifConfig = (CameraChannelConfigIpMode)profile.CameraChannelConfigs[ch];
                            string onvifUrl = OnvifURL(onvifConfig, ch.ToString());
                            HttpResponseMessage response = client.GetAsync(onvifUrl).Result;
                            result &= response.IsSuccessStatusCode;
                            // The title is written after the port settings, and its outcome does
                            // not affect the result.
                            SaveCamTitle(ch.ToString(), onvifConfig.Cam);
                        }
                        else if (type == StreamModeType.URL)
                        {
                            var rtspConfig = (CameraChannelConfigUrlMode)profile.CameraChannelConfigs[ch];
                            // An empty URL means the channel should be cleared: it is set to
                            // NOT_USED with its default address and port 554, and its title is
                            // reset to "cam" plus the number.
                            if (rtspConfig.Url.Length == 0)
                            {
                                // Pads to two digits to match IsDefaultIP, e.g. channel 7 gives
                                // "07".
                                var twoDigitChannel = ch.ToString().Length == 1 ? "0" + ch.ToString() : ch.ToString();
                                var deleteUrl = $"{HTTPPREFIX}{DecoderIP}{APICONSTANTCHARS}set_camport.cgi?ch={ch.ToString()}&cam_type={(int)Dorlezo_Cam_Type.NOT_USED}&model=0&user=&password=&ip_addr=192.168.172.1{twoDigitChannel}&rtsp_port=554&url_main=&url_sub=";
                                HttpResponseMessage deleteRes = client.GetAsync(deleteUrl).Result;
                                result &= deleteRes.IsSuccessStatusCode;
                                SaveCamTitle(ch.ToString(), "cam" + ch.ToString());
                            }
                            else
                            {
                                string rtspUrl = RtspUrl(rtspConfig, ch.ToString());
                                HttpResponseMessage response = client.GetAsync(rtspUrl).Result;
                                result &= response.IsSuccessStatusCode;
                                SaveCamTitle(ch.ToString(), rtspConfig.Cam);
                            }

                          
                        }
                    }

                }
            }
            catch (Exception ex) { result = false; }
            return result;
        }

        /// <summary>
        /// Returns an empty string for a null config. IpAddress is inserted without escaping; only
        /// the credentials are escaped.
        /// </summary>
        private string OnvifURL(CameraChannelConfigIpMode config, string ch)
        {
            string result = string.Empty;
            if (config != null)
            {
                result = $"{HTTPPREFIX}{DecoderIP}{APICONSTANTCHARS}set_camport.cgi?ch={ch}&cam_type={(int)Dorlezo_Cam_Type.MANUAL}&model=0&user={Uri.EscapeDataString(config.Username ?? string.Empty)}&password={Uri.EscapeDataString(config.Password ?? string.Empty)}&ip_addr={config.IpAddress}&rtsp_port={config.Port.ToString()}";
            }
            return result;
        }

        private string RtspUrl(CameraChannelConfigUrlMode config, string ch)
        {
            string result = string.Empty;
            if (config != null)
            {
                result = $"{HTTPPREFIX}{DecoderIP}{APICONSTANTCHARS}set_camport.cgi?ch={ch}&cam_type={GetCamType()}&model=0&user={Uri.EscapeDataString(GetCamUser(config.Url) ?? string.Empty)}&password={Uri.EscapeDataString(GetCamPassword(config.Url) ?? string.Empty)}&ip_addr={GetStreamIP(config.Url)}&rtsp_port={GetStreamPort(config.Url)}&url_main={GetStreamUrl(config.Url)}&url_sub={GetStreamUrl(config.SubUrl)}";
            }
            return result;
        }

     
        private string GetStreamUrl(string url)
        {  
            string url_main = "";
            if (!string.IsNullOrEmpty(url) && url.Contains("rtsp://"))
            {
                var usrPwd = url.IndexOf("?username=");
                if(usrPwd >= 0)
                {
                    url_main = url.Substring(7, usrPwd - 7); 
                    var mainIndex = url_main.IndexOf('/');
                    url_main = mainIndex >= 0 ? url_main.Substring(mainIndex) : "";
                } else
                {
                    
                    var mainIndex1 = url.Substring(7).IndexOf('/');
                    url_main = mainIndex1 >= 0 ? url.Substring(7).Substring(mainIndex1) : "";
                }
                  
                url_main = url_main.Replace("&", "%26");
            }
            return url_main;
        }

        private string GetStreamIP(string url)
        {
            string res = "";
            if (!string.IsNullOrEmpty(url) && url.Contains("rtsp://"))
            {
                res = url.Substring(7).Split('/')[0]; 
                if (!string.IsNullOrEmpty(res) && res.Contains(":"))
                {
                    res = res.Split(':')[0];
                }
            }
            return res;
        }

        /// <summary>
        /// Returns the text after the first ':' of the host part, or "554" when no port is given or
        /// the URL is not RTSP.
        /// </summary>
        private string GetStreamPort(string url)
        {
            string res = "554";
            if (!string.IsNullOrEmpty(url) && url.Contains("rtsp://"))
            {
                var temp = url.Substring(7).Split('/')[0];
                if (!string.IsNullOrEmpty(temp) && temp.Contains(":"))
                {
                    res = temp.Split(':')[1];
                }
            }
            return res;
        }
        /// <summary>
        /// Always RTSP_URL, since this path serves only URL-mode configs.
        /// </summary>
        private int GetCamType()
        {
            return (int)Dorlezo_Cam_Type.RTSP_URL;
        }

        /// <summary>
        /// Finds the first '?'-separated segment containing "username=" and keeps the text between
        /// its first and second '='; it returns empty when there is no such segment.
        /// </summary>
        private string GetCamUser(string url)
        {
            string usr = "";
            usr = url.Split('?').ToList().FirstOrDefault(s => s.Contains("username="));
            usr = (!string.IsNullOrEmpty(usr) && usr.Contains("=")) ? usr.Split('=')[1]:"";

            return usr;
        }

        /// <summary>
        /// Same rule as GetCamUser for "password=", so a password containing '?' or '=' is cut at
        /// that character.
        /// </summary>
        private string GetCamPassword(string url)
        {
            string pwd = url.Split('?').ToList().FirstOrDefault(s => s.Contains("password="));
            pwd = (!string.IsNullOrEmpty(pwd) && pwd.Contains("=")) ? pwd.Split('=')[1] : "";

            return pwd;
        }

        /// <summary>
        /// Sends no request and always returns true.
        /// </summary>
        private bool SaveDecoderName(DecoderProfile profile)
        {
            return true;
        }


        /// <summary>
        /// Sends nothing when display channel 0 is not dirty. The profile must contain key 0; that
        /// lookup is outside the try, so a missing key throws to the caller.
        /// </summary>
        private bool SaveDisplayChannelConfig(DecoderProfile profile)
        {
            bool success = true;
            if (!profile.DisplayChannelConfigs[0].IsDirty)
            {
                return success;
            }

            try
            {
                // 사용자 이름과 비밀번호를 Base64로 인코딩
                HttpClient client = new HttpClient();
                string authHeader = Convert.ToBase64String(Encoding.ASCII.GetBytes($"{Username}:{Password}"));
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", authHeader);

                //save resolution
                var resolution = profile.DisplayChannelConfigs[0].Resolution;
                // An unsupported resolution is sent as code 0, the first entry in the list.
                var resInt = IsValidResolution(resolution)? Dorlezo_SupportedResolutions.IndexOf(resolution) : 0 ;
                // GET 요청 URL
                string apiUrl = $"{HTTPPREFIX}{DecoderIP}{APICONSTANTCHARS}set_outres.cgi?res={resInt.ToString()}";
                HttpResponseMessage response = client.GetAsync(apiUrl).Result;
                success &= response.IsSuccessStatusCode;

                //save layout
                uint layout = profile.DisplayChannelConfigs[0].LayoutMode;
                // A layout outside Dorlezo_SupportedSplits, including the 0 that a failed read
                // returns, is sent as 1.
                layout = IsValidLayout(layout) ? layout : 1;
                // GET 요청 URL
                string layoutUrl = $"{HTTPPREFIX}{DecoderIP}{APICONSTANTCHARS}set_split.cgi?split={layout.ToString()}&ch=";
                // Lists channels 1 through layout separated by commas, e.g. layout 4 gives
                // "split=4&ch=1,2,3,4". The layout request is sent even if the resolution request
                // failed.
                for (uint i = 1; i <= layout; i++)
                {
                    if (i == layout)
                    {
                        layoutUrl += i.ToString();
                    }
                    else
                    {
                        layoutUrl += i.ToString() + ",";
                    }
                }
                HttpResponseMessage layoutRes = client.GetAsync(layoutUrl).Result;
                success &= layoutRes.IsSuccessStatusCode;
            }
            catch (Exception ex) { success = false; }
            
            return success;
        }

        private bool IsValidResolution(string res)
        {
            return Dorlezo_SupportedResolutions.Contains(res);
        }

        private bool IsValidLayout(uint layout)
        {
            return Dorlezo_SupportedSplits.Contains(layout);
        }

        /// <summary>
        /// Tests the supplied credentials rather than the stored ones. Only a successful reply
        /// stores ip, username and psd for later calls. Any exception returns false.
        /// </summary>
        public bool VerifyLoginInfo(string ip, int port, string username, string psd)
        {

            try
            {

                // 사용자 이름과 비밀번호를 Base64로 인코딩
                HttpClient client = new HttpClient();
                string authHeader = Convert.ToBase64String(Encoding.ASCII.GetBytes($"{username}:{psd}"));
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", authHeader);
             
                // GET 요청 URL
                string apiUrl = $"{HTTPPREFIX}{ip}//cgi-bin/api/get_user.cgi";
                HttpResponseMessage response = client.GetAsync(apiUrl).Result;
                if (response.IsSuccessStatusCode)
                {
                    DecoderIP = ip;
                    Username = username;
                    Password = psd;
                }

                return response.IsSuccessStatusCode;
            }
            catch (Exception ex) { }
            return false;
        }
         

        /// <summary>
        /// Uses a 20-second timeout. A successful reply leaves DecoderIP unchanged.
        /// </summary>
        public bool SetDecoderNetworkSetting(DecoderNetworkConfig config)
        {
            bool res;
            try
            {
                // 사용자 이름과 비밀번호를 Base64로 인코딩
                HttpClient client = new HttpClient();
                string authHeader = Convert.ToBase64String(Encoding.ASCII.GetBytes($"{Username}:{Password}"));
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", authHeader);
                client.Timeout = TimeSpan.FromSeconds(20);
                // GET 요청 URL
                string apiUrl = $"{HTTPPREFIX}{DecoderIP}{APICONSTANTCHARS}set_network.cgi?dhcp={config.UseDhcp}&ip={config.IpV4}&netmask={config.SubnetIp}&gateway={config.Gateway}";
                res = client.GetAsync(apiUrl).Result.IsSuccessStatusCode;
            }
            catch (Exception ex) {
                // If the request throws, success is judged by whether the decoder accepts a login
                // at the new IPv4 address; that login also moves DecoderIP to the new address.
                res = VerifyLoginInfo(config.IpV4, 80, Username, Password);
            }
            return res;
        }

        /// <summary>
        /// Sends one fixed set of on-screen display flags. Returns false on a failed reply or an
        /// AggregateException.
        /// </summary>
        public bool SetOSD()
        {
            bool res = false;
            try
            {
                HttpClient client = new HttpClient();
                string authHeader = Convert.ToBase64String(Encoding.ASCII.GetBytes($"{Username}:{Password}"));
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", authHeader);
                // GET 요청 URL
                string apiUrl = $"{HTTPPREFIX}{DecoderIP}{APICONSTANTCHARS}set_osd.cgi?toolbar_timeout=1&livetime_disp=0&title_disp=1&border_disp=1&border_color=0&caminfo_disp=0&language=0";
                res = client.GetAsync(apiUrl).Result.IsSuccessStatusCode;
            }
            catch (AggregateException ex)
            {
                Console.WriteLine("Request error: " + ex.Message);
            }
            return res;
        }
    }
}
