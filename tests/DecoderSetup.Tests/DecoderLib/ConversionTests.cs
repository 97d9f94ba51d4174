/*
 * Checks the value conversions in DecoderLib with fixed examples: display channel names and types,
 * the channel config factory and its mode conversion, DecoderProfile equality, and the two-way
 * resolution table. Profile builds the small profile the equality test compares, with one display
 * channel and one camera channel, so each case varies a single thing.
 */
using System;
using System.Collections.Generic;
using DecoderLib;
using Xunit;

namespace DecoderSetup.Tests.DecoderLib
{
    public class ConversionTests
    {
        [Fact]
        public void DisplayChannelConvert_NamesAndFallsBackToVga()
        {
            Assert.Equal(DisplayChannelType.HDMI, DisplayChannelConvert.ToType("HDMI"));
            // A name with no type of its own falls back to VGA.
            Assert.Equal(DisplayChannelType.VGA, DisplayChannelConvert.ToType("S-Video"));
            Assert.Equal("BNC", DisplayChannelConvert.ToKeyString(DisplayChannelType.BNC));
            // FindType resolves DVI2 to DVI and, like ToType, falls back to VGA for an unknown
            // name.
            Assert.Equal(DisplayChannelType.DVI, DisplayChannelConvert.FindType("DVI2"));
            Assert.Equal(DisplayChannelType.VGA, DisplayChannelConvert.FindType("unknown"));
        }

        [Fact]
        public void ChannelConfigFactory_BuildsIpAndUrlOnly()
        {
            // Mode 1 gives an IP config, mode 2 a URL config, and any other value gives null.
            Assert.IsType<CameraChannelConfigIpMode>(CameraChannelConfigInstanceFactory.GetCameraChannelConfigInstance(1));
            Assert.IsType<CameraChannelConfigUrlMode>(CameraChannelConfigInstanceFactory.GetCameraChannelConfigInstance(2));
            Assert.Null(CameraChannelConfigInstanceFactory.GetCameraChannelConfigInstance(3));

            var ip = new CameraChannelConfigIpMode { ChannelNumber = 7 };
            // Conversion to URL keeps the channel number, so 7 stays 7.
            var url = CameraChannelConfigInstanceFactory.ConvertCameraChannelConfigInstance(ip, StreamModeType.URL);
            Assert.Equal(7u, url.ChannelNumber);
            // Converting to the mode the config already has throws ArgumentException, and Ddns
            // throws NotImplementedException.
            Assert.Throws<ArgumentException>(() => CameraChannelConfigInstanceFactory.ConvertCameraChannelConfigInstance(ip, StreamModeType.IP));
            Assert.Throws<NotImplementedException>(() => CameraChannelConfigInstanceFactory.ConvertCameraChannelConfigInstance(ip, StreamModeType.Ddns));
        }

        private static DecoderProfile Profile(CameraChannelConfigBase channel)
        {
            var profile = new DecoderProfile { ChannelNumber = 1, DeviceName = "D" };
            profile.DisplayChannelConfigs.Add(1, new DisplayChannelConfig { ChannelKey = 1, ChannelName = "VGA", Resolution = "XGA_60HZ" });
            // Keyed by the channel's own number.
            profile.CameraChannelConfigs.Add(channel.ChannelNumber, channel);
            return profile;
        }

        [Fact]
        public void DecoderProfileEquals_ComparesEachChannelMode()
        {
            // IP channels loaded from an SDK decoder carry no camera name.
            Assert.Equal(Profile(new CameraChannelConfigIpMode { ChannelNumber = 1 }), Profile(new CameraChannelConfigIpMode { ChannelNumber = 1 }));
            Assert.NotEqual(Profile(new CameraChannelConfigIpMode { ChannelNumber = 1, Cam = "a" }), Profile(new CameraChannelConfigIpMode { ChannelNumber = 1, Cam = "b" }));
            Assert.Equal(Profile(new CameraChannelConfigUrlMode { ChannelNumber = 1, Url = "rtsp://a" }), Profile(new CameraChannelConfigUrlMode { ChannelNumber = 1, Url = "rtsp://a" }));
            Assert.NotEqual(Profile(new CameraChannelConfigUrlMode { ChannelNumber = 1, Url = "rtsp://a" }), Profile(new CameraChannelConfigUrlMode { ChannelNumber = 1, Url = "rtsp://b" }));
            // The same channel number in different modes is not equal.
            Assert.NotEqual(Profile(new CameraChannelConfigIpMode { ChannelNumber = 1 }), Profile(new CameraChannelConfigUrlMode { ChannelNumber = 1 }));

            var renamed = Profile(new CameraChannelConfigIpMode { ChannelNumber = 1 });
            renamed.DeviceName = "E";
            // DeviceName takes part in equality, so the renamed profile differs.
            Assert.NotEqual(Profile(new CameraChannelConfigIpMode { ChannelNumber = 1 }), renamed);
        }

        [Fact]
        public void General_ResolutionTextAndValueMapBothWays()
        {
            // Each text maps to a value and back to the same text, NOT_AVAILABLE included.
            foreach (var text in new[] { "SVGA_60HZ", "720P_50HZ", "1080P_60HZ", "WXGA_60HZ", General.NOT_AVAILABLE })
            {
                Assert.Equal(text, General.GetResolutionString(General.GetResolutionValue(text)));
            }
            // The refresh rate is part of the value, so 1080P at 60 Hz and at 50 Hz differ.
            Assert.NotEqual(General.GetResolutionValue("1080P_60HZ"), General.GetResolutionValue("1080P_50HZ"));
            // Unknown text gives 0, and an unknown value gives an empty string.
            Assert.Equal(0u, General.GetResolutionValue("4K"));
            Assert.Equal("", General.GetResolutionString(9999));
        }
    }
}
