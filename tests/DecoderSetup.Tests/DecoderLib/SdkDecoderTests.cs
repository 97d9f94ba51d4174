using System.IO;
using System.Linq;
using DecoderLib;
using Melbeno.CameraCommon.SadpLibWrapper;
using Xunit;

namespace DecoderSetup.Tests.DecoderLib
{
    /// <summary>
    /// An SDK decoder (DS-6401HDI-T) through SdkHelper, on the HCNetSDK.dll stand-in and the
    /// device file.
    /// </summary>
    public class SdkDecoderTests
    {
        private static readonly SdkHelper Sdk = SdkHelper.Instance;

        private static void LogIn()
        {
            DeviceFile.Use(DeviceFile.SdkDecoder);
            Sdk.SdkRelease();
            Assert.True(Sdk.VerifyLoginInfo("127.0.0.1", 8000, "ADMIN", "1234"));
        }

        [Fact]
        public void Login_RefusesWrongPasswordAndUnknownAddress()
        {
            DeviceFile.Use(DeviceFile.SdkDecoder);
            Sdk.SdkRelease();
            Assert.False(Sdk.VerifyLoginInfo("127.0.0.1", 8000, "ADMIN", "wrong"));
            Assert.Equal(1u, Sdk.GetLastErrorCode());
            Assert.False(Sdk.IsLogged());
            Assert.False(Sdk.VerifyLoginInfo("127.0.0.9", 8000, "ADMIN", "1234"));
            Assert.NotEqual(1u, Sdk.GetLastErrorCode());
            Assert.True(Sdk.VerifyLoginInfo("127.0.0.1", 8000, "ADMIN", "1234"));
            Assert.True(Sdk.IsLogged());
        }

        [Fact]
        public void LoadDecoderProfile_ReadsOutputsChannelsAndName()
        {
            LogIn();
            var profile = Sdk.LoadDecoderProfile();

            Assert.Equal(16, profile.ChannelNumber);
            Assert.True(profile.Support1X2Mode);
            Assert.Equal(new[] { "BNC", "DVI", "HDMI", "VGA" }, profile.DisplayChannelConfigs.Values.Select(c => c.ChannelName).OrderBy(n => n));
            var vga = profile.DisplayChannelConfigs.Values.First(c => c.Type == DisplayChannelType.VGA);
            Assert.Contains("1080P_60HZ", vga.SupportedResolutions);
            Assert.Equal(16, profile.CameraChannelConfigs.Count);
            var ipChannel = Assert.IsType<CameraChannelConfigIpMode>(profile.CameraChannelConfigs[1]);
            Assert.Equal("127.0.0.41", ipChannel.IpAddress);
            Assert.Equal(8000, ipChannel.Port);
            Assert.Equal("admin", ipChannel.Username);
            Assert.Equal("1", ipChannel.ChannelNumberInCamera);
            var urlChannel = Assert.IsType<CameraChannelConfigUrlMode>(profile.CameraChannelConfigs[2]);
            Assert.Equal("rtsp://127.0.0.42:554/stream1", urlChannel.Url);
            Assert.False(string.IsNullOrEmpty(profile.DeviceName));
        }

        [Fact]
        public void SaveDecoderProfile_ChangedLayoutChannelAndNameAreLoadedAgain()
        {
            LogIn();
            var profile = Sdk.LoadDecoderProfile();
            var active = profile.DisplayChannelConfigs.Values.First(c => c.Type == profile.ActiveDisplayChannel);
            uint newLayout = active.LayoutMode == 9 ? 16u : 9u;
            active.LayoutMode = newLayout;
            active.Resolution = "720P_60HZ";
            var channel = (CameraChannelConfigIpMode)CameraChannelConfigInstanceFactory.ConverCameraChannelConfigInstance(
                profile.CameraChannelConfigs[2], StreamModeType.IP);
            channel.IpAddress = "127.0.0.43";
            channel.Port = 8001;
            channel.ChannelNumberInCamera = "2";
            channel.Username = "viewer";
            channel.Password = "secret";
            channel.IsDirty = true;
            profile.CameraChannelConfigs[2] = channel;
            profile.DeviceName = "Lobby";

            Assert.True(Sdk.SaveDecoderProfile(profile));
            var reloaded = Sdk.LoadDecoderProfile();

            Assert.Equal(profile.ActiveDisplayChannel, reloaded.ActiveDisplayChannel);
            var reloadedActive = reloaded.DisplayChannelConfigs[active.ChannelKey];
            Assert.Equal(newLayout, reloadedActive.LayoutMode);
            Assert.Equal("720P_60HZ", reloadedActive.Resolution);
            var reloadedChannel = Assert.IsType<CameraChannelConfigIpMode>(reloaded.CameraChannelConfigs[2]);
            Assert.Equal("127.0.0.43", reloadedChannel.IpAddress);
            Assert.Equal(8001, reloadedChannel.Port);
            Assert.Equal("2", reloadedChannel.ChannelNumberInCamera);
            Assert.Equal("viewer", reloadedChannel.Username);
            Assert.Equal("Lobby", reloaded.DeviceName);

            // Putting the channel back to a URL keeps the decoder as the other tests expect it.
            var url = (CameraChannelConfigUrlMode)CameraChannelConfigInstanceFactory.ConverCameraChannelConfigInstance(reloadedChannel, StreamModeType.URL);
            url.Url = "rtsp://127.0.0.42:554/stream1";
            url.IsDirty = true;
            reloaded.CameraChannelConfigs[2] = url;
            Assert.True(Sdk.SaveCameraChannelConfig(reloaded));
        }

        [Fact]
        public void CameraSnapshot_LeavesTheDecoderSessionForApply()
        {
            LogIn();
            DeviceFile.Use(DeviceFile.SdkDecoder, "prod_sname=VX-2A-B-IWD;eth_ip=127.0.0.72;web_port=80;user=root;password=pass");
            var profile = Sdk.LoadDecoderProfile();

            // As SuperBorder.SetCameraNode does for a camera placed on a cell
            string snapshot = Path.Combine(Path.GetTempPath(), "1.jpg");
            Assert.True(SdkHelper.CameraInstance.VerifyLoginInfo("127.0.0.72", 80, "root", "pass"));
            Assert.True(SdkHelper.CameraInstance.CaptureJPG(1, 0, snapshot));
            SdkHelper.CameraInstance.SdkRelease();
            File.Delete(snapshot);

            Assert.True(Sdk.SaveDecoderProfile(profile));
        }

        [Fact]
        public void ActivateDecoder_TheNewPasswordLogsIn_UnknownSerialFails()
        {
            const string serial = "DS-6401HDI-T0120200101CCRRD00000002WCVU";
            DeviceFile.Use("prod_sname=DS-6401HDI-T;eth_ip=127.0.0.2;sys_serialno=" + serial + ";web_port=8000;user=admin");
            Sdk.SdkRelease();

            // As the activation page does
            new SadpDependenceInstaller().Install();
            SadpDllHelper.StartSadp();
            Assert.Equal(1, SadpDllHelper.ActivateDecoder(serial, "Abcd1234"));
            Assert.True(Sdk.VerifyLoginInfo("127.0.0.2", 8000, "admin", "Abcd1234"));

            Assert.Equal(0, SadpDllHelper.ActivateDecoder("DS-6401HDI-T0120200101CCRRD99999999WCVU", "Abcd1234"));
            Assert.NotEqual(0u, SadpDllHelper.GetLastError());
        }
    }
}
