using System.IO;
using System.Linq;
using DecoderLib;
using Xunit;

namespace DecoderSetup.Tests.DecoderLib
{
    /// <summary>
    /// An SDK decoder (DS-6401HDI-T) through SdkHelper, on the HCNetSDK.dll stand-in.
    /// </summary>
    public class SdkDecoderTests
    {
        private static readonly SdkHelper Sdk = SdkHelper.Instance;

        private static void LogIn()
        {
            Sdk.SdkRelease();
            Assert.True(Sdk.VerifyLoginInfo("127.0.0.1", 8000, "ADMIN", "1234"));
        }

        [Fact]
        public void Login_RefusesWrongPasswordAndUnknownAddress()
        {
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
        public void NetworkSettings_SetIsReadBack()
        {
            LogIn();
            var config = Sdk.GetDecoderNetworkSetting();
            Assert.Equal("127.0.0.1", config.IpV4);

            config.Gateway = "127.0.0.250";
            config.SubnetIp = "255.255.0.0";
            Assert.True(Sdk.SetDecoderNetworkSetting(config));

            var reloaded = Sdk.GetDecoderNetworkSetting();
            Assert.Equal("127.0.0.250", reloaded.Gateway);
            Assert.Equal("255.255.0.0", reloaded.SubnetIp);
            Assert.Equal("127.0.0.1", reloaded.IpV4);
        }

        [Fact]
        public void CaptureJpg_WritesSnapshotFile()
        {
            LogIn();
            string file = Path.Combine(Path.GetTempPath(), "decoder-snapshot-test.jpg");
            File.Delete(file);

            Assert.True(Sdk.CaptureJPG(2, 0, file));

            byte[] bytes = File.ReadAllBytes(file);
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, bytes.Take(2));
            File.Delete(file);
        }

        [Fact]
        public void SadpDllHelper_ActivatesOnceWithAStrongPassword()
        {
            SadpDllHelper.StartSadp();
            string serial = "DS-6401HDI-T0120200101CCRRD00000001WCVU";

            Assert.Equal(0, SadpDllHelper.ActivateDecoder(serial, "short1"));
            Assert.Equal(1, SadpDllHelper.ActivateDecoder(serial, "Strong123"));
            Assert.Equal(0, SadpDllHelper.ActivateDecoder(serial, "Strong123"));
            Assert.NotEqual(0u, SadpDllHelper.GetLastError());
        }
    }
}
