/*
 * Holds the shared decoder session state: a working profile, a second profile kept as backup, and
 * the backend chosen for the device. Calls are routed by device type: "VH-DECODER-4K" goes to
 * DorlezoHelper and other types go to SdkHelper. Error codes, login state and network reads always
 * use SdkHelper. The getters, CloneProfile and SaveDecoderProfile need a successful
 * LoadDecoderProfile first, and most of them read DecoderProfile with no null check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melbeno.DecoderSetup.Core.Imported;
using DecoderLib;
namespace Melbeno.DecoderSetup.Core
{
    /// <summary>
    /// Carries one DeviceProfile to event handlers; the profile is fixed when the args are built.
    /// </summary>
    public class DeviceProfileEventArgs : EventArgs
    {
        public DeviceProfileEventArgs(DeviceProfile profile)
        {
            this.Profile = profile;
        }
        public DeviceProfile Profile { get; private set; }
    }

    public class DecoderAccesser
    {
        /// <summary>
        /// Created once by the static constructor; the private constructor stops any other instance
        /// from being made.
        /// </summary>
        private static readonly DecoderAccesser GlobalSingleton;
        public DecoderProfile DecoderProfile { get; private set; }
        /// <summary>
        /// Filled by a second load call, then overwritten value by value in CloneProfile.
        /// </summary>
        public DecoderProfile BackupProfile { get; private set; }
        /// <summary>
        /// Within this class, it is set by VerifyLoginInfo and reset by ReleaseResource.
        /// </summary>
        public bool IsDorlezo = false;
        
        public static DecoderAccesser GetInstance()
        {
            return GlobalSingleton;
        }

        static DecoderAccesser()
        {
            GlobalSingleton = new DecoderAccesser();
        }

        private DecoderAccesser()
        {
        }

        /// <summary>
        /// Searches the display channels in order by name and returns the first match's key as an
        /// int; -1 means no channel has that name.
        /// </summary>
        private int GetChannelKeyByDisplayChannel(string displayChannel)
        {
            foreach (var displayChannelConfigBase in DecoderProfile.DisplayChannelConfigs.Values)
            {
                if (displayChannelConfigBase.ChannelName == displayChannel)
                {
                    return (int)displayChannelConfigBase.ChannelKey;
                }
            }
            return -1;
        }
        
        /// <summary>
        /// Only "VH-DECODER-4K" goes through DorlezoHelper; every other type uses SdkHelper. A null
        /// decoderProperty fails without trying either.
        /// </summary>
        public bool VerifyLoginInfo(string ip, int port, string username, string psd, DecoderProperty? decoderProperty = null)
        {
            // When called on the UI thread, the cursor clears only once that thread goes idle, so
            // it stays up for the whole blocking login check.
            AutoWaitCursor.Show();
            
            if (decoderProperty !=  null)
            {
                if (decoderProperty.DeviceType.Equals("VH-DECODER-4K"))
                {
                    // Records which backend this login used.
                    IsDorlezo = true;
                    DorlezoHelper.Instance.Init(ip, username, psd, decoderProperty.DeviceType);
                    return DorlezoHelper.Instance.VerifyLoginInfo(ip, port, username, psd);
                }
                else
                {
                    IsDorlezo = false;
                    return SdkHelper.Instance.VerifyLoginInfo(ip, port, username, psd);
                }
            }
            return false;
        }
        
        /// <summary>
        /// Reads the SDK helper's error code even when the last call went through DorlezoHelper.
        /// </summary>
        public uint GetLastErrorCode()
        {
            return SdkHelper.Instance.GetLastErrorCode();
        }

        /// <summary>
        /// Loads the profile twice from the backend for the device type, giving a working copy and
        /// a backup. The stored pair is replaced only when both loads return a profile, so a
        /// skipped load keeps the old pair and the result reports on it. For example, after one
        /// good load, an unreachable 4K address still returns true. A null decoderProperty loads
        /// nothing and returns whether a pair is already held.
        /// </summary>
        public bool LoadDecoderProfile(DecoderProperty? decoderProperty = null)
        {
            DecoderProfile decoderProfile = null;
            DecoderProfile backupProfile = null;
            if (decoderProperty != null)
            {
                if (decoderProperty.DeviceType.Equals("VH-DECODER-4K"))
                {
                    // If the 4K address does not answer, loading is skipped and both locals stay
                    // null.
                    if (NetworkUtility.CheckIPReachability(decoderProperty.IPv4))
                    {
                        // Uses the helper's own Username and Password, not the credentials that
                        // were passed to VerifyLoginInfo.
                        DorlezoHelper.Instance.Init(decoderProperty.IPv4, DorlezoHelper.Username, DorlezoHelper.Password, decoderProperty.DeviceType);
                        decoderProfile = DorlezoHelper.Instance.LoadDecoderProfile();
                        backupProfile = DorlezoHelper.Instance.LoadDecoderProfile();
                        // Both copies are stamped with the device type, which
                        // GetSupportedResolutions branches on.
                        decoderProfile.DeviceType = "VH-DECODER-4K";
                        backupProfile.DeviceType = "VH-DECODER-4K";
                    }
                }
                else
                {
                    decoderProfile = SdkHelper.Instance.LoadDecoderProfile();
                    backupProfile = SdkHelper.Instance.LoadDecoderProfile();
                }
            }

            if (decoderProfile != null && backupProfile != null)
            {
                this.DecoderProfile = decoderProfile;
                this.BackupProfile = backupProfile;
            }

            return this.DecoderProfile != null && this.BackupProfile != null;
        }

        /// <summary>
        /// Sends the working DecoderProfile, never BackupProfile, and needs a loaded profile.
        /// </summary>
        public bool SaveDecoderProfile()
        {
            AutoWaitCursor.Show();
            // The choice of backend follows the loaded profile's IsDorlezo flag, not the IsDorlezo
            // field on this class.
            if (GlobalSingleton.DecoderProfile.IsDorlezo)
            {
                // The && stops at the reachability check, so an unreachable decoder gives false
                // and no save is attempted.
                return
                    NetworkUtility.CheckIPReachability(DorlezoHelper.DecoderIP) &&
                    DorlezoHelper.Instance.SaveDecoderProfile(DecoderProfile);
            }
            else
            {
                return SdkHelper.Instance.SaveDecoderProfile(DecoderProfile);
            }
        }

        /// <summary>
        /// Makes BackupProfile match DecoderProfile by copying its scalar fields and rebuilding
        /// both config dictionaries with new entry objects. Setting a property on a working config
        /// therefore does not change the backup's entry. Nothing happens when no profile is loaded;
        /// otherwise BackupProfile must be non-null.
        /// </summary>
        public void CloneProfile()
        {
            if (DecoderProfile != null)
            {
                BackupProfile.ActiveDisplayChannel = DecoderProfile.ActiveDisplayChannel;
                BackupProfile.ChannelNumber = DecoderProfile.ChannelNumber;
                BackupProfile.DeviceName = DecoderProfile.DeviceName;
                BackupProfile.DeviceType = DecoderProfile.DeviceType;
                BackupProfile.IsDorlezo = DecoderProfile.IsDorlezo;
                BackupProfile.Support1X2Mode = DecoderProfile.Support1X2Mode;
                // Clearing first drops any keys the working profile no longer has.
                BackupProfile.CameraChannelConfigs.Clear();
                BackupProfile.DisplayChannelConfigs.Clear();
                foreach (var pair in DecoderProfile.DisplayChannelConfigs)
                {
                    var displayChannelConfigBase = pair.Value;
                    // Each display config is rebuilt as a DisplayChannelConfig with its own copy
                    // of the SupportedResolutions list.
                    BackupProfile.DisplayChannelConfigs[pair.Key] =
                        new DisplayChannelConfig()
                        {
                            ChannelKey = displayChannelConfigBase.ChannelKey,
                            Resolution = displayChannelConfigBase.Resolution,
                            VideoFormat = displayChannelConfigBase.VideoFormat,
                            ChannelName = displayChannelConfigBase.ChannelName,
                            IsDirty = displayChannelConfigBase.IsDirty,
                            LayoutMode = displayChannelConfigBase.LayoutMode,
                            Type = displayChannelConfigBase.Type,
                            SupportedResolutions = new List<string>(displayChannelConfigBase.SupportedResolutions)
                        };
                }

                foreach (var pair in DecoderProfile.CameraChannelConfigs)
                {
                    var config = pair.Value;
                    // Only the IP and URL stream modes are copied; a camera config in any other
                    // mode is left out of the backup after the Clear above.
                    StreamModeType mode = config.StreamMode();
                    switch (mode)
                    {
                        case StreamModeType.IP:
                            {
                                // The cast relies on StreamMode() agreeing with the object's
                                // concrete type.
                                var ipModeConfig = (CameraChannelConfigIpMode)config;
                                BackupProfile.CameraChannelConfigs[pair.Key] = new CameraChannelConfigIpMode()
                                {
                                    Cam = ipModeConfig.Cam,
                                    ChannelNumber = ipModeConfig.ChannelNumber,
                                    ChannelNumberInCamera = ipModeConfig.ChannelNumberInCamera,
                                    IpAddress = ipModeConfig.IpAddress,
                                    IsDirty = ipModeConfig.IsDirty,
                                    Password = ipModeConfig.Password,
                                    Port = ipModeConfig.Port,
                                    Username = ipModeConfig.Username
                                };
                            }
                            break;
                        
                        case StreamModeType.URL:
                            {
                                var urlModeConfig = (CameraChannelConfigUrlMode)config;
                                BackupProfile.CameraChannelConfigs[pair.Key] = new CameraChannelConfigUrlMode()
                                {
                                    Cam = urlModeConfig.Cam,
                                    IsDirty = urlModeConfig.IsDirty,
                                    ChannelNumber = urlModeConfig.ChannelNumber,
                                    SubUrl = urlModeConfig.SubUrl,
                                    Url = urlModeConfig.Url
                                };
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns names in the dictionary's enumeration order, or an empty list when nothing is
        /// loaded.
        /// </summary>
        public List<string> GetAllDisplayChannel()
        {
            List<string> list = new List<string>();
            if (DecoderProfile == null)
            {
                return list;
            }
            list.AddRange(DecoderProfile.DisplayChannelConfigs.Values.Select(config => config.ChannelName));
            return list;
        }

        /// <summary>
        /// The active channel is found by matching the config's Type, not its name or key; an empty
        /// string comes back when no type matches.
        /// </summary>
        public string GetActiveDisplayChannel()
        {
            foreach (var pair in DecoderProfile.DisplayChannelConfigs)
            {
                if (pair.Value.Type == DecoderProfile.ActiveDisplayChannel)
                {
                    return pair.Value.ChannelName;
                }
            }
            return string.Empty;
        }
        
        /// <summary>
        /// Returns null when no profile is loaded, there is no camera dictionary, the channel
        /// number is unknown or the entry is null.
        /// </summary>
        public CameraChannelConfigBase? GetCameraChannelConfig(uint channelNumber)
        {
            if (DecoderProfile != null && DecoderProfile.CameraChannelConfigs != null &&
                DecoderProfile.CameraChannelConfigs.ContainsKey(channelNumber) &&
                DecoderProfile.CameraChannelConfigs[channelNumber] != null)
            {
                return DecoderProfile.CameraChannelConfigs[channelNumber];
            }

            return null;
        }

        /// <summary>
        /// There are three cases by DeviceType. "VH-DECODER-4K" merges every channel's list and
        /// ignores displayChannel. A null or empty type returns the list of the first channel named
        /// displayChannel. Any other type returns an empty list. Duplicates are kept, so two 4K
        /// channels with [a, b] and [b] give [a, b, b].
        /// </summary>
        public List<string> GetSupportedResolutions(string displayChannel = "")
        {
            List<string> list = new List<string>();
            if (this.DecoderProfile == null)
            {
                return list;
            }

            if (!string.IsNullOrEmpty(this.DecoderProfile.DeviceType))
            {
                if (this.DecoderProfile.DeviceType.Equals("VH-DECODER-4K"))
                {
                    foreach (var config in DecoderProfile.DisplayChannelConfigs.Values)
                    {
                        list.AddRange(config.SupportedResolutions);
                    }
                }
            }
            else
            {
                foreach (var config in this.DecoderProfile.DisplayChannelConfigs.Values.Where(config =>
                             config.ChannelName == displayChannel))
                {
                    list.AddRange(config.SupportedResolutions);
                    // The break keeps only the first channel with that name.
                    break;
                }
            }
            
            return list;
        }

        /// <summary>
        /// The first channel with a matching name wins; an empty string comes back when none
        /// matches.
        /// </summary>
        public string GetResolutionByDisplayChannel(string displayChannel)
        {
            foreach (var pair in DecoderProfile.DisplayChannelConfigs.Values.Where(config =>
                         config.ChannelName == displayChannel))
            {
                return pair.Resolution;
            }

            return string.Empty;
        }

        /// <summary>
        /// For a Dorlezo profile it reads the display config at key 0; otherwise it returns an
        /// empty string.
        /// </summary>
        public string GetResolutionForDorlezo()
        {
            if (DecoderProfile.IsDorlezo)
            {
                return DecoderProfile.DisplayChannelConfigs[0].Resolution;
            }
            return string.Empty;
        }
        
        /// <summary>
        /// On a Dorlezo profile the channel name is ignored and key 0 is used; otherwise a name
        /// with no match gives 0.
        /// </summary>
        public uint GetLayoutModeByDisplayChannel(string displayChannel)
        {
            if (DecoderProfile.IsDorlezo)
            {
                return DecoderProfile.DisplayChannelConfigs[0].LayoutMode;
            }
            return DecoderProfile.DisplayChannelConfigs.Values
                .Where(config => config.ChannelName == displayChannel)
                .Select(config => config.LayoutMode)
                .FirstOrDefault();
        }

        /// <summary>
        /// Drops the decoder session (the SDK login) and the loaded profiles, so the next decoder
        /// is logged in to and loaded afresh.
        /// </summary>
        public void ReleaseResource()
        {
            SdkHelper.Instance.SdkRelease();
            DecoderProfile = null;
            BackupProfile = null;
            IsDorlezo = false;
        }
        
        /// <summary>
        /// Always asks SdkHelper, whichever backend was chosen at login.
        /// </summary>
        public bool IsLogged()
        {
            return DecoderLib.SdkHelper.Instance.IsLogged();
        }

        /// <summary>
        /// Reads from SdkHelper whatever the device type.
        /// </summary>
        public DecoderNetworkConfig? GetDecoderNetworkSetting()
        {
            return DecoderLib.SdkHelper.Instance.GetDecoderNetworkSetting();
        }

        /// <summary>
        /// Returns the first matching channel's format, or 0 when no channel has that name.
        /// </summary>
        public byte GetVideoFormatByDisplayChannel(string displayChannel)
        {
            return DecoderProfile.DisplayChannelConfigs.Values
                .Where(config => config.ChannelName == displayChannel)
                .Select(config => config.VideoFormat)
                .FirstOrDefault();
        }

        /// <summary>
        /// Routes like VerifyLoginInfo, but the 4K path first needs the address to answer and calls
        /// Init with the passed credentials. A null property or an unreachable 4K decoder gives
        /// false.
        /// </summary>
        public bool SetDecoderNetworkSetting(DecoderNetworkConfig config, string username, string psd, DecoderProperty? decoderProperty = null)
        {
            AutoWaitCursor.Show();
            if (decoderProperty != null)
            {
                if (decoderProperty.DeviceType.Equals("VH-DECODER-4K"))
                {
                    if (NetworkUtility.CheckIPReachability(decoderProperty.IPv4))
                    {
                        DorlezoHelper.Instance.Init(decoderProperty.IPv4, username, psd, decoderProperty.DeviceType);
                        return DorlezoHelper.Instance.SetDecoderNetworkSetting(config);
                    }
                }
                else
                {
                    return DecoderLib.SdkHelper.Instance.SetDecoderNetworkSetting(config);
                }
            }
            return false;
        }

        
    }
}
