using System.Linq;
using DecoderLib;
using Xunit;

namespace DecoderSetup.Tests.DecoderLib
{
    /// <summary>
    /// A VH-DECODER-4K through DorlezoHelper, on the device simulator's HTTP interface.
    /// </summary>
    [Collection("Simulated devices")]
    public class DorlezoDecoderTests
    {
        private static readonly DorlezoHelper Dorlezo = DorlezoHelper.Instance;

        private static void LogIn()
        {
            Dorlezo.Init("127.0.0.1", "ADMIN", "1234", "VH-DECODER-4K");
            Assert.True(Dorlezo.VerifyLoginInfo("127.0.0.1", 80, "ADMIN", "1234"));
        }

        [Fact]
        public void Login_RightPasswordOnly_NoServerIsFalse()
        {
            LogIn();
            // Loaded while logged in. Its channels are reused below to try saves at an address
            // with no decoder.
            var profile = Dorlezo.LoadDecoderProfile();
            Assert.False(Dorlezo.VerifyLoginInfo("127.0.0.1", 80, "ADMIN", "wrong"));
            Dorlezo.Init("127.0.0.2", "ADMIN", "1234", "VH-DECODER-4K");
            Assert.False(Dorlezo.VerifyLoginInfo("127.0.0.2", 80, "ADMIN", "1234"));

            // With no decoder at the address, a load is empty and a save fails.
            Assert.Empty(Dorlezo.LoadDecoderProfile().CameraChannelConfigs);
            // Each kind of dirty entry is saved on its own, first a display channel and then
            // camera channel 5, so both must report failure.
            profile.DisplayChannelConfigs[0].IsDirty = true;
            Assert.False(Dorlezo.SaveDecoderProfile(profile));
            profile.DisplayChannelConfigs[0].IsDirty = false;
            profile.CameraChannelConfigs[5].IsDirty = true;
            Assert.False(Dorlezo.SaveDecoderProfile(profile));
            LogIn();
        }

        [Fact]
        public void LoadDecoderProfile_ReadsResolutionSplitAndChannels()
        {
            LogIn();
            var profile = Dorlezo.LoadDecoderProfile();

            Assert.True(profile.IsDorlezo);
            // Sixteen channels keyed from 1, read here as URL mode. Channel 16 is unset and has an
            // empty Url.
            Assert.Equal(16, profile.CameraChannelConfigs.Count);
            var channel1 = Assert.IsType<CameraChannelConfigUrlMode>(profile.CameraChannelConfigs[1]);
            Assert.Equal("rtsp://127.0.0.51:8554/stream1?username=admin?password=pass1234", channel1.Url);
            Assert.Equal("Front door", channel1.Cam);
            var channel2 = (CameraChannelConfigUrlMode)profile.CameraChannelConfigs[2];
            Assert.Equal("rtsp://127.0.0.52:554/live", channel2.Url);
            Assert.Equal("", ((CameraChannelConfigUrlMode)profile.CameraChannelConfigs[16]).Url);
            // The display resolution must be one of the helper's supported values.
            Assert.Contains(profile.DisplayChannelConfigs[0].Resolution, Dorlezo.Dorlezo_SupportedResolutions);
        }

        [Fact]
        public void SaveDecoderProfile_SplitResolutionAndChannelAreLoadedAgain()
        {
            LogIn();
            var profile = Dorlezo.LoadDecoderProfile();
            var display = profile.DisplayChannelConfigs[0];
            // Toggling between 9 and 16 makes the saved split differ from the loaded one, whatever
            // an earlier run left.
            uint newSplit = display.LayoutMode == 9 ? 16u : 9u;
            display.LayoutMode = newSplit;
            display.Resolution = "3840x2160";
            display.IsDirty = true;
            var channel = (CameraChannelConfigUrlMode)profile.CameraChannelConfigs[5];
            channel.Url = "rtsp://127.0.0.55:8555/main?username=user5?password=pw5";
            channel.SubUrl = "rtsp://127.0.0.55:8555/sub?username=user5?password=pw5";
            channel.Cam = "Yard";
            channel.IsDirty = true;

            Assert.True(Dorlezo.SaveDecoderProfile(profile));
            var reloaded = Dorlezo.LoadDecoderProfile();

            Assert.Equal(newSplit, reloaded.DisplayChannelConfigs[0].LayoutMode);
            Assert.Equal("3840x2160", reloaded.DisplayChannelConfigs[0].Resolution);
            var reloadedChannel = (CameraChannelConfigUrlMode)reloaded.CameraChannelConfigs[5];
            Assert.Equal(channel.Url, reloadedChannel.Url);
            Assert.Equal("Yard", reloadedChannel.Cam);
            // The reloaded channel also equals the edited one under Equals, not only in Url and
            // Cam.
            Assert.True(reloaded.CameraChannelConfigs[5].Equals(profile.CameraChannelConfigs[5]));
        }

        [Fact]
        public void ChangePassword_OldPasswordFailsAfterwards()
        {
            LogIn();
            // The password is changed and then set back, and LogIn runs again, so later tests can
            // still log in with 1234.
            Assert.True(Dorlezo.ChangePassword("ADMIN", "abcd5678"));
            Assert.False(Dorlezo.VerifyLoginInfo("127.0.0.1", 80, "ADMIN", "1234"));
            Assert.True(Dorlezo.VerifyLoginInfo("127.0.0.1", 80, "ADMIN", "abcd5678"));

            Assert.True(Dorlezo.ChangePassword("ADMIN", "1234"));
            LogIn();
        }
    }
}
