/*
 * Exercises the SDK decoder path of SdkHelper against a device description chosen with
 * DeviceFile.Use. Every test first picks a device description and releases the previous session,
 * because the shared singleton keeps its session from one test to the next. The first test saves a
 * changed profile, reloads it, compares the fields, and then saves the original camera channel and
 * name back. The second test opens and releases a separate camera session between loading and
 * saving the decoder profile. The third test activates a decoder through SadpDllHelper and then
 * logs in with the new password.
 */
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
        /// <summary>
        /// One instance serves every test in the class, so a login or release in one test carries
        /// over to the next.
        /// </summary>
        private static readonly SdkHelper Sdk = SdkHelper.Instance;

        private static void LogIn()
        {
            // The device description is chosen before the release and the login, so the login is
            // made against this description and not against one left by an earlier test.
            DeviceFile.Use(DeviceFile.SdkDecoder);
            Sdk.SdkRelease();
            Assert.True(Sdk.VerifyLoginInfo("127.0.0.1", 8000, "ADMIN", "1234"));
        }

        [Fact]
        public void SaveDecoderProfile_ChangedLayoutChannelAndNameAreLoadedAgain()
        {
            LogIn();
            var profile = Sdk.LoadDecoderProfile();
            string name = profile.DeviceName;
            var active = profile.DisplayChannelConfigs.Values.First(c => c.Type == profile.ActiveDisplayChannel);
            // Toggles between 9 and 16, so the saved value always differs from the loaded one: 9
            // becomes 16, and any other value becomes 9.
            uint newLayout = active.LayoutMode == 9 ? 16u : 9u;
            active.LayoutMode = newLayout;
            active.Resolution = "720P_60HZ";
            // Channel 2 is turned into an IP-mode config, so it can be given an address, port,
            // camera channel and credentials.
            var channel = (CameraChannelConfigIpMode)CameraChannelConfigInstanceFactory.ConvertCameraChannelConfigInstance(
                profile.CameraChannelConfigs[2], StreamModeType.IP);
            channel.IpAddress = "127.0.0.43";
            channel.Port = 8001;
            channel.ChannelNumberInCamera = "2";
            channel.Username = "viewer";
            channel.Password = "secret";
            // Marked dirty, as is the URL-mode config in the restore step at the end of this test.
            channel.IsDirty = true;
            profile.CameraChannelConfigs[2] = channel;
            profile.DeviceName = "Lobby";

            Assert.True(Sdk.SaveDecoderProfile(profile));
            var reloaded = Sdk.LoadDecoderProfile();

            Assert.Equal(profile.ActiveDisplayChannel, reloaded.ActiveDisplayChannel);
            // The display channel is found again by the key of the one that was changed, not by
            // its position.
            var reloadedActive = reloaded.DisplayChannelConfigs[active.ChannelKey];
            Assert.Equal(newLayout, reloadedActive.LayoutMode);
            Assert.Equal("720P_60HZ", reloadedActive.Resolution);
            // IsType both checks the reloaded channel's type and returns it cast, so its IP fields
            // can be read.
            var reloadedChannel = Assert.IsType<CameraChannelConfigIpMode>(reloaded.CameraChannelConfigs[2]);
            Assert.Equal("127.0.0.43", reloadedChannel.IpAddress);
            Assert.Equal(8001, reloadedChannel.Port);
            Assert.Equal("2", reloadedChannel.ChannelNumberInCamera);
            Assert.Equal("viewer", reloadedChannel.Username);
            Assert.Equal("Lobby", reloaded.DeviceName);

            // The channel and name go back as they were, so no other test sees this one's changes.
            var url = (CameraChannelConfigUrlMode)CameraChannelConfigInstanceFactory.ConvertCameraChannelConfigInstance(reloadedChannel, StreamModeType.URL);
            // Channel 2 goes back to URL mode with this stream address, and the device name goes
            // back to the one read at the start.
            url.Url = "rtsp://127.0.0.42:554/stream1";
            url.IsDirty = true;
            reloaded.CameraChannelConfigs[2] = url;
            reloaded.DeviceName = name;
            Assert.True(Sdk.SaveDecoderProfile(reloaded));
        }

        [Fact]
        public void CameraSnapshot_LeavesTheDecoderSessionForApply()
        {
            LogIn();
            // The device description is chosen again after the decoder login, this time with a
            // camera entry that the camera login below uses.
            DeviceFile.Use(DeviceFile.SdkDecoder, "prod_sname=VX-2A-B-IWD;eth_ip=127.0.0.72;web_port=80;user=root;password=pass");
            var profile = Sdk.LoadDecoderProfile();
            // A release of the camera session when there is none
            SdkHelper.CameraInstance.SdkRelease();

            // As SuperBorder.SetCameraNode does for a camera placed on a cell
            string snapshot = Path.Combine(Path.GetTempPath(), "1.jpg");
            // The camera login goes through SdkHelper.CameraInstance, which is a different object
            // from the decoder helper Sdk.
            Assert.True(SdkHelper.CameraInstance.VerifyLoginInfo("127.0.0.72", 80, "root", "pass"));
            Assert.True(SdkHelper.CameraInstance.CaptureJPG(1, 0, snapshot));
            SdkHelper.CameraInstance.SdkRelease();
            File.Delete(snapshot);

            // The profile was loaded before the camera session was opened and released, and saving
            // it must still succeed.
            Assert.True(Sdk.SaveDecoderProfile(profile));
        }

        [Fact]
        public void ActivateDecoder_TheNewPasswordLogsIn_UnknownSerialFails()
        {
            const string serial = "DS-6401HDI-T0120200101CCRRD00000002WCVU";
            // The device is described by this serial with a user name but no password, so it has
            // to be activated before anyone can log in.
            DeviceFile.Use("prod_sname=DS-6401HDI-T;eth_ip=127.0.0.2;sys_serialno=" + serial + ";web_port=8000;user=admin");
            Sdk.SdkRelease();

            // As the activation page does
            new SadpDependenceInstaller().Install();
            SadpDllHelper.StartSadp();
            // ActivateDecoder returns 1 for a known serial; the login that follows proves the
            // device now accepts the new password.
            Assert.Equal(1, SadpDllHelper.ActivateDecoder(serial, "Abcd1234"));
            Assert.True(Sdk.VerifyLoginInfo("127.0.0.2", 8000, "admin", "Abcd1234"));

            // A serial that matches no device makes ActivateDecoder return 0 and leaves a non-zero
            // code for GetLastError.
            Assert.Equal(0, SadpDllHelper.ActivateDecoder("DS-6401HDI-T0120200101CCRRD99999999WCVU", "Abcd1234"));
            Assert.NotEqual(0u, SadpDllHelper.GetLastError());
        }
    }
}
