/*
 * Logs in to the simulated SDK decoder through the DecoderAccesser singleton, then checks that
 * ReleaseResource ends the session and clears DecoderProfile.
 */
using DecoderLib;
using Melbeno.DecoderSetup.Core;
using Xunit;

namespace DecoderSetup.Tests.Core
{
    public class DecoderAccesserTests
    {
        [Fact]
        public void ReleaseResource_DropsTheSessionAndProfile()
        {
            var accesser = DecoderAccesser.GetInstance();
            var decoder = new DecoderProperty { DeviceType = "DS-6401HDI-T", IPv4 = "127.0.0.1" };
            // The simulator gets the SDK decoder description and the SDK is released first, so no
            // session left by earlier tests carries into this login.
            DeviceFile.Use(DeviceFile.SdkDecoder);
            SdkHelper.Instance.SdkRelease();
            Assert.True(SdkHelper.Instance.VerifyLoginInfo("127.0.0.1", 8000, "ADMIN", "1234"));
            Assert.True(accesser.LoadDecoderProfile(decoder));
            Assert.True(accesser.IsLogged());

            accesser.ReleaseResource();

            Assert.False(accesser.IsLogged());
            Assert.Null(accesser.DecoderProfile);
            Assert.False(SdkHelper.Instance.VerifyLoginInfo("127.0.0.1", 8000, "ADMIN", "wrong"));
        }
    }
}
