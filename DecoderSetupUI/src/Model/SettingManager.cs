/*
 * Keeps one process-wide holder for the layout page and camera page settings and writes them into
 * the active decoder profile. CopySettings walks the profile's camera channel configs and matches
 * each one to a layout cell with the same Id. It clears, converts or updates that config, marking
 * it IsDirty when something changed. It then updates the display channel whose name matches the
 * chosen output type. SaveSettings runs CopySettings before asking the decoder to save its
 * profile.
 */
using System.Collections.Generic;
using DecoderLib;

namespace DecoderSetup.UI.Model
{
    public class SettingManager
    {
        #region Public Properties

        public LayoutSettingsValue SecondPageSettings { get; private set; }
        public CameraSettingsValue ThirdPageSettings { get; private set; }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// The runtime runs a static constructor once, before the type is first used, so every
        /// caller of GetInstance gets this same object.
        /// </summary>
        static SettingManager()
        {
            GlobalSingleton = new SettingManager();
        }

        public static SettingManager GetInstance()
        {
            return GlobalSingleton;
        }

        #endregion Constructors

        #region Singleton

        private static readonly SettingManager GlobalSingleton;

        #endregion Singleton

        #region Private Constructors

        /// <summary>
        /// The layout and its SelectedCameras list are created here, so CopySettings can iterate
        /// them without a null check.
        /// </summary>
        private SettingManager()
        {
            SecondPageSettings = new LayoutSettingsValue();
            ThirdPageSettings = new CameraSettingsValue();
            ThirdPageSettings.Layout = new LayoutValue();
            ThirdPageSettings.Layout.SelectedCameras = new List<SuperBorderValue>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The copy must come first, so the save writes the page values. The result is exactly what
        /// SaveDecoderProfile returns.
        /// </summary>
        public bool SaveSettings()
        {
            CopySettings();
            return DecoderSetupContext.Decoder.SaveDecoderProfile();
        }


        public void CopySettings()
        {
            var profile = DecoderSetupContext.Decoder.DecoderProfile;

            // The Dorlezo flag decides whether the video format and the active display channel are
            // written.
            var isDorlezo = profile.IsDorlezo;

            //copy profile.CameraChannelConfigs
            var channelKeys =new List<uint>(profile.CameraChannelConfigs.Keys);
            // The keys are copied into a list so that position i picks a key while the loop
            // replaces values in the dictionary. A channel with no cell of the same Id is left
            // unchanged.
            for (int i = 0; i < profile.CameraChannelConfigs.Count; i++)
            {
                foreach (var superBorderValue in ThirdPageSettings.Layout.SelectedCameras)
                {
                    if (channelKeys[i] == superBorderValue.Id)
                    {
                        //Find the Camera Channel setting pair in the profile;
                        //if superBorderValue shows no camera, we need to reset the camera manually to Url mode with empty Url.
                        if (!superBorderValue.ShowText)
                        {
                            // An IP-mode channel is first converted to URL mode, then its Url is
                            // cleared. A URL-mode channel only has its Url cleared. Both are
                            // marked dirty even if the Url was already empty. Modes other than
                            // these two are left as they are.
                            switch (profile.CameraChannelConfigs[channelKeys[i]].StreamMode())
                            {
                                case StreamModeType.IP:
                                {
                                    profile.CameraChannelConfigs[channelKeys[i]] =
                                        CameraChannelConfigInstanceFactory.ConvertCameraChannelConfigInstance(
                                            profile.CameraChannelConfigs[channelKeys[i]], StreamModeType.URL);
                                    var second = profile.CameraChannelConfigs[channelKeys[i]] as CameraChannelConfigUrlMode;
                                    profile.CameraChannelConfigs[channelKeys[i]].IsDirty = true;
                                    second.Url = "";
                                }
                                    break;
                                case StreamModeType.URL:
                                {
                                    var second = profile.CameraChannelConfigs[channelKeys[i]] as CameraChannelConfigUrlMode;
                                    profile.CameraChannelConfigs[channelKeys[i]].IsDirty = true;
                                    second.Url = "";
                                }
                                    break;
                            }
                            // The continue resumes the scan of the remaining cells instead of
                            // leaving it. So a later cell with the same Id is applied as well.
                            continue;
                        }

                        //check whether select a different mode;
                        if (superBorderValue.StreamMode !=
                         profile.CameraChannelConfigs[channelKeys[i]].StreamMode())
                        {
                            // A changed mode replaces the config with a converted instance of the
                            // new type. The switch below therefore sees the selected mode.
                            profile.CameraChannelConfigs[channelKeys[i]] =
                                CameraChannelConfigInstanceFactory.ConvertCameraChannelConfigInstance(
                                    profile.CameraChannelConfigs[channelKeys[i]],superBorderValue.StreamMode);
                            profile.CameraChannelConfigs[channelKeys[i]].IsDirty = true;
                        }

                        switch (profile.CameraChannelConfigs[channelKeys[i]].StreamMode())
                        {
                            case StreamModeType.IP:
                                {
                                    var second =
                                        profile.CameraChannelConfigs[channelKeys[i]] as
                                            CameraChannelConfigIpMode;
                                    // A change of address, port, credentials or channel marks the
                                    // channel dirty; a dirty mark from the conversion above stays.
                                    profile.CameraChannelConfigs[channelKeys[i]].IsDirty |= second.IpAddress != superBorderValue.IpOrUrl ||
                                        second.Port != superBorderValue.Port ||
                                        second.Username != superBorderValue.Username ||
                                        second.Password != superBorderValue.Password ||
                                        second.ChannelNumberInCamera != superBorderValue.ChannelNumberInCamera.ToString();
                                    // The cell's IpOrUrl returns the sub-stream URL while
                                    // IsMainStream is false. In that case the IP address receives
                                    // that value.
                                    second.IpAddress = superBorderValue.IpOrUrl;
                                    second.Port = superBorderValue.Port;
                                    second.Username = superBorderValue.Username;
                                    second.Password = superBorderValue.Password;
                                    // The channel is stored as text, e.g. 2 becomes "2".
                                    second.ChannelNumberInCamera = superBorderValue.ChannelNumberInCamera.ToString();
                                    // The label prefix added by the cell's CameraName getter is
                                    // removed, e.g. "Camera Name: Lobby" becomes "Lobby". In this
                                    // branch a changed name alone does not mark the channel dirty.
                                    second.Cam = superBorderValue.CameraName.Replace("Camera Name: ", "");

                                    break;
                                }
                            case StreamModeType.URL:
                                {
                                    //Url Mode has no cam and channel;  different Url may have same ip;
                                    var second =
                                        profile.CameraChannelConfigs[channelKeys[i]] as
                                            CameraChannelConfigUrlMode;
                                    // Unlike the IP branch, a changed camera name does mark a URL
                                    // channel dirty here.
                                    profile.CameraChannelConfigs[channelKeys[i]].IsDirty |= second.Url != superBorderValue.IpOrUrl ||
                                        second.SubUrl != superBorderValue.SubStreamUrl ||
                                        second.Cam != superBorderValue.CameraName.Replace("Camera Name: ", "");
                                    second.Url = superBorderValue.IpOrUrl;
                                    second.SubUrl = superBorderValue.SubStreamUrl;
                                    second.Cam = superBorderValue.CameraName.Replace("Camera Name: ","");
                                    break;
                                }
                        }
                        break;
                    }
                }
            }

            //copy profile.DisplayChannelConfigs
            channelKeys = new List<uint>(profile.DisplayChannelConfigs.Keys);
            // Only the first display channel whose ChannelName equals the selected output type is
            // updated; both exits from the match break out of the loop.
            for (int i = 0; i < profile.DisplayChannelConfigs.Count; i++)
            {
                if (profile.DisplayChannelConfigs[channelKeys[i]].ChannelName == SecondPageSettings.SelectedOutputType)
                {
                    if (!isDorlezo)
                    {
                        // The page holds a zero-based index and the profile stores it plus one,
                        // e.g. index 2 is stored as 3. The video format is never written for
                        // Dorlezo.
                        if (profile.DisplayChannelConfigs[channelKeys[i]].VideoFormat !=
                            (byte)(SecondPageSettings.SelectedVideoFormat + 1))
                        {
                            profile.DisplayChannelConfigs[channelKeys[i]].IsDirty=true;
                            profile.DisplayChannelConfigs[channelKeys[i]].VideoFormat =
                                (byte)(SecondPageSettings.SelectedVideoFormat + 1);
                        }
                    }

                    // If both resolution and layout already match, the channel is left as it is.
                    // Otherwise both are written and the channel is marked dirty. The layout is
                    // stored as its enum number, e.g. Layout9WithPrimary becomes 9.
                    if ((profile.DisplayChannelConfigs[channelKeys[i]].Resolution ==
                         SecondPageSettings.SelectedResolution) && profile.DisplayChannelConfigs[channelKeys[i]].LayoutMode==(uint)SecondPageSettings.SelectedLayoutMode)
                    {
                        break;
                    }
                    profile.DisplayChannelConfigs[channelKeys[i]].IsDirty = true;
                    profile.DisplayChannelConfigs[channelKeys[i]].Resolution = SecondPageSettings.SelectedResolution;
                    profile.DisplayChannelConfigs[channelKeys[i]].LayoutMode = (uint) SecondPageSettings.SelectedLayoutMode;
                    break;
                }
            }
            // The active display channel is chosen only for non-Dorlezo profiles and is derived
            // from the output type name.
            if (!isDorlezo)
            {
                // This runs even when no display channel matched the output type.
                profile.ActiveDisplayChannel = DisplayChannelConvert.FindType(SecondPageSettings.SelectedOutputType);
            }
        }

        #endregion
    }
}
