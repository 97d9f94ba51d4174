/*
 * Defines data holders for media profiles, encoders, video sources, imaging, date and time, and
 * I/O records, with no methods or validation. The types nest: a profile holds lists of encoder and
 * source-configuration objects, options and settings classes hold per-feature sub-objects, and
 * ranges reuse OnvifFloatRange or OnvifIntRange. Optional values usually come as a bool ...Flag
 * beside the value. Every nested object or list is created with its owner, so a fresh instance is
 * a full tree of zeros, empty strings and empty lists. Nothing here links flags to values, checks
 * ranges, or keeps counts equal to list lengths; code that fills these objects must do that
 * itself.
 */
using System.Collections.Generic;

namespace DecoderSetup.UI.Core
{
    /// <summary>
    /// Onvif profile token
    /// </summary>
    public class OnvifProfile
    {
        /// <summary>
        /// Profile name
        /// </summary>
        public string Name { get; set; } = "";

        /// <summary>
        /// Profile token
        /// </summary>
        public string Token { get; set; } = "";

        /// <summary>
        /// Profile streamURI
        /// </summary>
        public string StreamURI { get; set; } = "";

        /// <summary>
        /// Video encoder configurations for given profile
        /// </summary>
        public List<OnvifVideoEncoder> VideoEncoders { get; set; } = [];

        /// <summary>
        /// Video source configurations for given profile
        /// </summary>
        public List<OnvifVideoSourceConfiguration> VideoSourceConfigs { get; set; } = [];
    }

    /// <summary>
    /// Video encoder configuration
    /// </summary>
    public class OnvifVideoEncoder
    {
        /// <summary>
        /// Encoder configuration name
        /// </summary>
        public string Name { get; set; } = "";

        /// <summary>
        /// Encoder configuration token
        /// </summary>
        public string Token { get; set; } = "";

        /// <summary>
        /// Encoding type
        /// </summary>
        public string Encoding { get; set; } = "";

        /// <summary>
        /// Encoding resolution
        /// </summary>
        public OnvifResolution Resolution { get; set; } = new OnvifResolution();

        /// <summary>
        /// Video quality
        /// </summary>
        public int Quality { get; set; }

        /// <summary>
        /// Bit rate configuration
        /// </summary>
        public OnvifBitrateControl BitrateControl { get; set; } = new OnvifBitrateControl();
    }

    /// <summary>
    /// Has the same two int fields as OnvifVideoResolution, but the two are separate types. Moving
    /// a size between OnvifVideoEncoder and the configuration classes therefore means copying Width
    /// and Height one by one.
    /// </summary>
    public class OnvifResolution
    {
        /// <summary>
        /// Video width
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Video height
        /// </summary>
        public int Height { get; set; }
    }

    /// <summary>
    /// ConstantBitRate here is an int with no matching flag, while OnvifVideoRateControl holds it
    /// as a bool beside ConstantBitRateFlag. Copying between the two needs an explicit conversion
    /// in whichever direction.
    /// </summary>
    public class OnvifBitrateControl
    {
        /// <summary>
        /// Bitrate limit
        /// </summary>
        public int BitrateLimit { get; set; }

        /// <summary>
        /// Constant bit rate
        /// </summary>
        public int ConstantBitRate { get; set; }

        /// <summary>
        /// Frame rate limit
        /// </summary>
        public int FrameRateLimit { get; set; }

        /// <summary>
        /// Encoding interval
        /// </summary>
        public int EncodingInterval { get; set; }
    }

    /// <summary>
    /// Video source on Onvif device
    /// </summary>
    public class OnvifVideoSource
    {
        /// <summary>
        /// Video source token
        /// </summary>
        public string Token { get; set; } = "";

        /// <summary>
        /// Source resolution
        /// </summary>
        public OnvifResolution Resolution { get; set; } = new OnvifResolution();

        /// <summary>
        /// Frame rate
        /// </summary>
        public double FrameRate { get; set; }
    }

    /// <summary>
    /// Imaging options
    /// </summary>
    public class OnvifImagingOptions
    {
        /// <summary>
        /// Each IR cut mode is its own bool rather than one enum value, so nothing stops ON, OFF
        /// and AUTO from all being true together. OnvifImagingSettings.IrCutFilter holds a single
        /// enum instead.
        /// </summary>
        public bool IrCutFilterMode_ON { get; set; }
        public bool IrCutFilterMode_OFF { get; set; }
        public bool IrCutFilterMode_AUTO { get; set; }
        /// <summary>
        /// Each ...Flag pairs by name with a range or options property further down. That object
        /// exists even when the flag is false, so check the flag before reading its zeros.
        /// </summary>
        public bool BacklightCompensationFlag { get; set; }
        public bool BrightnessFlag { get; set; }
        public bool ColorSaturationFlag { get; set; }
        public bool ContrastFlag { get; set; }
        public bool ExposureFlag { get; set; }
        public bool FocusFlag { get; set; }
        public bool SharpnessFlag { get; set; }
        public bool WideDynamicRangeFlag { get; set; }
        public bool WhiteBalanceFlag { get; set; }
        /// <summary>
        /// Sub-objects are created with the instance, so on a fresh object Brightness.Min and
        /// Brightness.Max are both 0, a zero-width range rather than null.
        /// </summary>
        public OnvifBacklightCompensationOptions BacklightCompensation { get; set; } = new OnvifBacklightCompensationOptions();
        public OnvifFloatRange Brightness { get; set; } = new OnvifFloatRange();
        public OnvifFloatRange ColorSaturation { get; set; } = new OnvifFloatRange();
        public OnvifFloatRange Contrast { get; set; } = new OnvifFloatRange();
        /// <summary>
        /// Exposure, Focus, WideDynamicRange and WhiteBalance get their own options classes with
        /// per-mode bools and several ranges. Brightness, ColorSaturation, Contrast and Sharpness
        /// are single OnvifFloatRange values.
        /// </summary>
        public OnvifExposureOptions Exposure { get; set; } = new OnvifExposureOptions();
        public OnvifFocusOptions Focus { get; set; } = new OnvifFocusOptions();
        public OnvifFloatRange Sharpness { get; set; } = new OnvifFloatRange();
        public OnvifWideDynamicRangeOptions WideDynamicRange { get; set; } = new OnvifWideDynamicRangeOptions();
        public OnvifWhiteBalanceOptions WhiteBalance { get; set; } = new OnvifWhiteBalanceOptions();
    }

    /// <summary>
    /// Imaging setting
    /// </summary>
    public class OnvifImagingSettings
    {
        /// <summary>
        /// Mirrors OnvifImagingOptions by feature, but holds one chosen double or enum where the
        /// options hold a range or a set of mode bools. For example, Brightness here is a single
        /// number next to the range OnvifImagingOptions.Brightness, and no check ties the two
        /// together.
        /// </summary>
        public bool BacklightCompensationFlag { get; set; }
        public bool BrightnessFlag { get; set; }
        public bool ColorSaturationFlag { get; set; }
        public bool ContrastFlag { get; set; }
        public bool ExposureFlag { get; set; }
        public bool FocusFlag { get; set; }
        /// <summary>
        /// Guards IrCutFilter below. That property is an enum, so it defaults to the enum's zero
        /// member, and without this flag a default cannot be told apart from a chosen value.
        /// </summary>
        public bool IrCutFilterFlag { get; set; }
        public bool SharpnessFlag { get; set; }
        public bool WideDynamicRangeFlag { get; set; }
        public bool WhiteBalanceFlag { get; set; }
        public double Brightness { get; set; }
        public double ColorSaturation { get; set; }
        public double Contrast { get; set; }
        public OnvifIrCutFilterMode IrCutFilter { get; set; }
        public double Sharpness { get; set; }
        /// <summary>
        /// The nested settings objects are allocated on construction, so chained access such as
        /// Exposure.Window.Left works on a fresh instance unless a caller has assigned null.
        /// </summary>
        public OnvifBacklightCompensation BacklightCompensation { get; set; } = new OnvifBacklightCompensation();
        public OnvifExposure Exposure { get; set; } = new OnvifExposure();
        public OnvifFocus Focus { get; set; } = new OnvifFocus();
        public OnvifWideDynamicRange WideDynamicRange { get; set; } = new OnvifWideDynamicRange();
        public OnvifWhiteBalance WhiteBalance { get; set; } = new OnvifWhiteBalance();
    }

    /// <summary>
    /// Mode is an enum with no flag, so it always holds a value, by default its zero member. Only
    /// Level is optional, through LevelFlag.
    /// </summary>
    public class OnvifBacklightCompensation
    {
        public bool LevelFlag { get; set; }
        public OnvifBacklightCompensationMode Mode { get; set; }
        public double Level { get; set; }
    }

    /// <summary>
    /// PriorityFlag guards the Priority enum. The other nine flags match the nine doubles below in
    /// the same order, from MinExposureTime through Iris. Mode has no flag.
    /// </summary>
    public class OnvifExposure
    {
        public bool PriorityFlag { get; set; }
        public bool MinExposureTimeFlag { get; set; }
        public bool MaxExposureTimeFlag { get; set; }
        public bool MinGainFlag { get; set; }
        public bool MaxGainFlag { get; set; }
        public bool MinIrisFlag { get; set; }
        public bool MaxIrisFlag { get; set; }
        public bool ExposureTimeFlag { get; set; }
        public bool GainFlag { get; set; }
        public bool IrisFlag { get; set; }
        public OnvifExposureMode Mode { get; set; }
        public OnvifExposurePriority Priority { get; set; }
        public OnvifWindow Window { get; set; } = new OnvifWindow();
        public double MinExposureTime { get; set; }
        public double MaxExposureTime { get; set; }
        public double MinGain { get; set; }
        public double MaxGain { get; set; }
        public double MinIris { get; set; }
        public double MaxIris { get; set; }
        public double ExposureTime { get; set; }
        public double Gain { get; set; }
        public double Iris { get; set; }
    }

    /// <summary>
    /// The four edges are independent doubles, and nothing orders Top against Bottom or Left
    /// against Right.
    /// </summary>
    public class OnvifWindow
    {
        public double Bottom { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Left { get; set; }
    }

    /// <summary>
    /// AutoFocusMode is an enum without a flag. Each of the three doubles has a matching flag above
    /// it.
    /// </summary>
    public class OnvifFocus
    {
        public bool DefaultSpeedFlag { get; set; }
        public bool NearLimitFlag { get; set; }
        public bool FarLimitFlag { get; set; }
        public OnvifAutoFocusMode AutoFocusMode { get; set; }
        public double DefaultSpeed { get; set; }
        public double NearLimit { get; set; }
        public double FarLimit { get; set; }
    }

    /// <summary>
    /// Has the same shape as OnvifBacklightCompensation: an unflagged enum Mode and a Level made
    /// optional by LevelFlag.
    /// </summary>
    public class OnvifWideDynamicRange
    {
        public bool LevelFlag { get; set; }
        public OnvifWideDynamicMode Mode { get; set; }
        public double Level { get; set; }
    }

    /// <summary>
    /// The gains are named CrGain and CbGain here but YrGain and YbGain in
    /// OnvifWhiteBalanceOptions. Code that matches settings against options has to pair them by
    /// hand, not by name.
    /// </summary>
    public class OnvifWhiteBalance
    {
        public bool CrGainFlag { get; set; }
        public bool CbGainFlag { get; set; }
        public OnvifWhiteBalanceMode Mode { get; set; }
        public double CrGain { get; set; }
        public double CbGain { get; set; }
    }

    /// <summary>
    /// ON and OFF are separate bools, so both, one or neither may be set. The settings side stores
    /// the choice as a single OnvifBacklightCompensationMode.
    /// </summary>
    public class OnvifBacklightCompensationOptions
    {
        public bool Mode_ON { get; set; }
        public bool Mode_OFF { get; set; }
        public bool LevelFlag { get; set; }
        public OnvifFloatRange Level { get; set; } = new OnvifFloatRange();
    }

    /// <summary>
    /// Mode and priority choices are one bool per value. The nine numeric options each pair a flag
    /// with an OnvifFloatRange, in the same order as the like-named doubles in OnvifExposure.
    /// </summary>
    public class OnvifExposureOptions
    {
        public bool Mode_AUTO { get; set; }
        public bool Mode_MANUAL { get; set; }
        public bool Priority_LowNoise { get; set; }
        public bool Priority_FrameRate { get; set; }
        public bool MinExposureTimeFlag { get; set; }
        public bool MaxExposureTimeFlag { get; set; }
        public bool MinGainFlag { get; set; }
        public bool MaxGainFlag { get; set; }
        public bool MinIrisFlag { get; set; }
        public bool MaxIrisFlag { get; set; }
        public bool ExposureTimeFlag { get; set; }
        public bool GainFlag { get; set; }
        public bool IrisFlag { get; set; }
        public OnvifFloatRange MinExposureTime { get; set; } = new OnvifFloatRange();
        public OnvifFloatRange MaxExposureTime { get; set; } = new OnvifFloatRange();
        public OnvifFloatRange MinGain { get; set; } = new OnvifFloatRange();
        public OnvifFloatRange MaxGain { get; set; } = new OnvifFloatRange();
        public OnvifFloatRange MinIris { get; set; } = new OnvifFloatRange();
        public OnvifFloatRange MaxIris { get; set; } = new OnvifFloatRange();
        public OnvifFloatRange ExposureTime { get; set; } = new OnvifFloatRange();
        public OnvifFloatRange Gain { get; set; } = new OnvifFloatRange();
        public OnvifFloatRange Iris { get; set; } = new OnvifFloatRange();
    }

    /// <summary>
    /// The AutoFocusModes_ bools list modes one per property. The three ranges correspond by name
    /// to the three flagged doubles in OnvifFocus.
    /// </summary>
    public class OnvifFocusOptions
    {
        public bool AutoFocusModes_AUTO { get; set; }
        public bool AutoFocusModes_MANUAL { get; set; }
        public bool DefaultSpeedFlag { get; set; }
        public bool NearLimitFlag { get; set; }
        public bool FarLimitFlag { get; set; }
        public OnvifFloatRange DefaultSpeed { get; set; } = new OnvifFloatRange();
        public OnvifFloatRange NearLimit { get; set; } = new OnvifFloatRange();
        public OnvifFloatRange FarLimit { get; set; } = new OnvifFloatRange();
    }

    /// <summary>
    /// Follows the same pattern as OnvifBacklightCompensationOptions: one bool per mode, plus a
    /// flagged Level range.
    /// </summary>
    public class OnvifWideDynamicRangeOptions
    {
        public bool Mode_ON { get; set; }
        public bool Mode_OFF { get; set; }
        public bool LevelFlag { get; set; }
        public OnvifFloatRange Level { get; set; } = new OnvifFloatRange();
    }

    public class OnvifWhiteBalanceOptions
    {
        public bool Mode_AUTO { get; set; }
        public bool Mode_MANUAL { get; set; }
        public bool YrGainFlag { get; set; }
        public bool YbGainFlag { get; set; }
        public OnvifFloatRange YrGain { get; set; } = new OnvifFloatRange();
        public OnvifFloatRange YbGain { get; set; } = new OnvifFloatRange();
    }

    /// <summary>
    /// Min and Max start at 0 and are set independently, so nothing enforces Min &lt;= Max. A range
    /// that was never filled reads as [0, 0].
    /// </summary>
    public class OnvifFloatRange
    {
        public double Min { get; set; }
        public double Max { get; set; }
    }

    /// <summary>
    /// The two flags pair with UTCDateTime and LocalDateTme. Both date-time objects exist
    /// regardless of the flags and hold zeros until set.
    /// </summary>
    public class OnvifSystemDateAndTime
    {
        public bool UTCDateTimeFlag { get; set; }
        public bool LocalDateTimeFlag { get; set; }
        public OnvifSystemDateTime SystemDateTime { get; set; } = new OnvifSystemDateTime();
        public OnvifDateTime UTCDateTime { get; set; } = new OnvifDateTime();
        public OnvifDateTime LocalDateTme { get; set; } = new OnvifDateTime();
    }

    /// <summary>
    /// TimeZoneFlag pairs with TimeZone. DaylightSavings is a plain bool value, not a flag, even
    /// though it sits beside one.
    /// </summary>
    public class OnvifSystemDateTime
    {
        public bool TimeZoneFlag { get; set; }
        public bool DaylightSavings { get; set; }
        public OnvifSetDateTimeType DateTimeType { get; set; }
        public OnvifTimeZone TimeZone { get; set; } = new OnvifTimeZone();
    }

    public class OnvifTimeZone
    {
        public string TZ { get; set; } = "";
    }

    public class OnvifDateTime
    {
        public OnvifTime Time { get; set; } = new OnvifTime();
        public OnvifDate Date { get; set; } = new OnvifDate();
    }

    /// <summary>
    /// Hour, Minute and Second default to 0, which is a valid midnight. A default time therefore
    /// converts without error, and only the flag in OnvifSystemDateAndTime shows whether it was
    /// set.
    /// </summary>
    public class OnvifTime
    {
        public int Hour { get; set; }
        public int Minute { get; set; }
        public int Second { get; set; }
    }

    /// <summary>
    /// These are separate ints with no range checks. A default instance holds year 0, month 0 and
    /// day 0, which new DateTime(Year, Month, Day) rejects with ArgumentOutOfRangeException, so
    /// check the owning flag before converting.
    /// </summary>
    public class OnvifDate
    {
        public int Year { get; set; }
        public int Month { get; set; }
        public int Day { get; set; }
    }

    /// <summary>
    /// Encoding is an enum here but a string in OnvifVideoEncoderConfiguration2, and Quality is an
    /// int here but a double there. Code that handles both classes must convert these fields rather
    /// than copy them.
    /// </summary>
    public class OnvifVideoEncoderConfiguration
    {
        public string Name { get; set; } = "";
        public string Token { get; set; } = "";
        public bool RateControlFlag { get; set; }
        public OnvifVideoResolution Resolution { get; set; } = new OnvifVideoResolution();
        public OnvifVideoRateControl RateControl { get; set; } = new OnvifVideoRateControl();
        /// <summary>
        /// The MPEG4 and H264 sub-configurations both exist from construction, and each keeps its
        /// own GovLength. Nothing prevents MPEG4Flag and H264Flag from both being true.
        /// </summary>
        public bool MPEG4Flag { get; set; }
        public OnvifMpeg4Configuration MPEG4 { get; set; } = new OnvifMpeg4Configuration();
        public bool H264Flag { get; set; }
        public OnvifH264Configuration H264 { get; set; } = new OnvifH264Configuration();
        public int UseCount { get; set; }
        public OnvifVideoEncoding Encoding { get; set; }
        public int Quality { get; set; }
        public int SessionTimeout { get; set; }
        public OnvifMulticastConfiguration Multicast { get; set; } = new OnvifMulticastConfiguration();
    }

    /// <summary>
    /// GovLength sits directly on this class with GovLengthFlag, whereas
    /// OnvifVideoEncoderConfiguration keeps it inside its MPEG4 or H264 sub-object. Profile is a
    /// free string, not an enum.
    /// </summary>
    public class OnvifVideoEncoderConfiguration2
    {
        public bool RateControlFlag { get; set; }
        public string Name { get; set; } = "";
        public string Token { get; set; } = "";
        public string Encoding { get; set; } = "";
        public OnvifVideoResolution Resolution { get; set; } = new OnvifVideoResolution();
        public OnvifVideoRateControl2 RateControl { get; set; } = new OnvifVideoRateControl2();
        public bool MulticastFlag { get; set; }
        public bool GovLengthFlag { get; set; }
        public bool ProfileFlag { get; set; }
        public int UseCount { get; set; }
        /// <summary>
        /// Holds the enum form of the encoding beside the string Encoding above. The two are
        /// separate properties, and nothing keeps them in step.
        /// </summary>
        public OnvifVideoEncoding VideoEncoding { get; set; }
        public double Quality { get; set; }
        public int GovLength { get; set; }
        public int SessionTimeout { get; set; }
        public OnvifMulticastConfiguration Multicast { get; set; } = new OnvifMulticastConfiguration();
        public string Profile { get; set; } = "";
    }

    public class OnvifVideoResolution
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }

    /// <summary>
    /// Has the same fields as OnvifVideoRateControl2, except that FrameRateLimit is an int here and
    /// a double there. A rate such as 12.5 cannot be copied into this class without rounding or
    /// truncating.
    /// </summary>
    public class OnvifVideoRateControl
    {
        public bool ConstantBitRateFlag { get; set; }
        public int FrameRateLimit { get; set; }
        public int EncodingInterval { get; set; }
        public int BitrateLimit { get; set; }
        public bool ConstantBitRate { get; set; }
    }

    public class OnvifVideoRateControl2
    {
        public bool ConstantBitRateFlag { get; set; }
        public double FrameRateLimit { get; set; }
        public int BitrateLimit { get; set; }
        public bool ConstantBitRate { get; set; }
        public int EncodingInterval { get; set; }
    }

    public class OnvifMpeg4Configuration
    {
        public int GovLength { get; set; }
        public OnvifMpeg4Profile Mpeg4Profile { get; set; }
    }

    public class OnvifH264Configuration
    {
        public int GovLength { get; set; }
        public OnvifH264Profile H264Profile { get; set; }
    }

    /// <summary>
    /// IPv4Address is a string with no format check. Port and TTL are plain ints that start at 0.
    /// </summary>
    public class OnvifMulticastConfiguration
    {
        public string IPv4Address { get; set; } = "";
        public int Port { get; set; }
        public int TTL { get; set; }
        public bool AutoStart { get; set; }
    }

    /// <summary>
    /// Each codec block is guarded by a flag and exists from construction. Extension repeats the
    /// three codecs, each wrapping the base options together with a BitrateRange.
    /// </summary>
    public class OnvifVideoEncoderConfigurationOptions
    {
        public OnvifIntRange QualityRange { get; set; } = new OnvifIntRange();
        public bool JPEGFlag { get; set; }
        public OnvifJpegOptions JPEG { get; set; } = new OnvifJpegOptions();
        public bool MPEG4Flag { get; set; }
        public OnvifMpeg4Options MPEG4 { get; set; } = new OnvifMpeg4Options();
        public bool H264Flag { get; set; }
        public OnvifH264Options H264 { get; set; } = new OnvifH264Options();
        public bool ExtensionFlag { get; set; }
        public OnvifVideoEncoderOptionsExtension Extension { get; set; } = new OnvifVideoEncoderOptionsExtension();
    }

    /// <summary>
    /// Each instance describes one encoding, named both as a string and as an enum. GovLengthRange,
    /// FrameRatesSupported and ProfilesSupported are single strings that nothing here parses, and
    /// each is guarded by its own flag.
    /// </summary>
    public class OnvifVideoEncoderConfigurationOptions2
    {
        public string Encoding { get; set; } = "";
        public OnvifVideoEncoding VideoEncoding { get; set; }
        public OnvifFloatRange QualityRange { get; set; } = new OnvifFloatRange();
        /// <summary>
        /// The list is created empty with the object, so an empty list here means no resolutions
        /// were recorded.
        /// </summary>
        public List<OnvifVideoResolution> ResolutionsAvailable { get; set; } = [];
        public bool GovLengthRangeFlag { get; set; }
        public bool FrameRatesSupportedFlag { get; set; }
        public bool ProfilesSupportedFlag { get; set; }
        public bool ConstantBitRateSupportedFlag { get; set; }
        /// <summary>
        /// ConstantBitRateSupportedFlag pairs with this value. A false here alone cannot tell "not
        /// supported" apart from "never set".
        /// </summary>
        public bool ConstantBitRateSupported { get; set; }
        public OnvifIntRange BitrateRange { get; set; } = new OnvifIntRange();
        public string GovLengthRange { get; set; } = "";
        public string FrameRatesSupported { get; set; } = "";
        public string ProfilesSupported { get; set; } = "";
    }

    /// <summary>
    /// The integer counterpart of OnvifFloatRange, with the same lack of ordering checks and the
    /// same [0, 0] default.
    /// </summary>
    public class OnvifIntRange
    {
        public int Min { get; set; }
        public int Max { get; set; }
    }

    public class OnvifJpegOptions
    {
        public List<OnvifVideoResolution> ResolutionsAvailable { get; set; } = [];
        public OnvifIntRange FrameRateRange { get; set; } = new OnvifIntRange();
        public OnvifIntRange EncodingIntervalRange { get; set; } = new OnvifIntRange();
    }

    /// <summary>
    /// Profile support is one bool per profile, so any combination may be true. The three int
    /// ranges start at [0, 0].
    /// </summary>
    public class OnvifMpeg4Options
    {
        public bool Mpeg4Profile_SP { get; set; }
        public bool Mpeg4Profile_ASP { get; set; }
        public List<OnvifVideoResolution> ResolutionsAvailable { get; set; } = [];
        public OnvifIntRange GovLengthRange { get; set; } = new OnvifIntRange();
        public OnvifIntRange FrameRateRange { get; set; } = new OnvifIntRange();
        public OnvifIntRange EncodingIntervalRange { get; set; } = new OnvifIntRange();
    }

    /// <summary>
    /// Profile support is one bool per profile, as in OnvifMpeg4Options, and the three int ranges
    /// start at [0, 0].
    /// </summary>
    public class OnvifH264Options
    {
        public bool H264Profile_Baseline { get; set; }
        public bool H264Profile_Main { get; set; }
        public bool H264Profile_Extended { get; set; }
        public bool H264Profile_High { get; set; }
        public List<OnvifVideoResolution> ResolutionsAvailable { get; set; } = [];
        public OnvifIntRange GovLengthRange { get; set; } = new OnvifIntRange();
        public OnvifIntRange FrameRateRange { get; set; } = new OnvifIntRange();
        public OnvifIntRange EncodingIntervalRange { get; set; } = new OnvifIntRange();
    }

    /// <summary>
    /// The flags guard the three wrappers below, which exist from construction whatever the flags
    /// say.
    /// </summary>
    public class OnvifVideoEncoderOptionsExtension
    {
        public bool JPEGFlag { get; set; }
        public OnvifJpegOptions2 JPEG { get; set; } = new OnvifJpegOptions2();
        public bool MPEG4Flag { get; set; }
        public OnvifMpeg4Options2 MPEG4 { get; set; } = new OnvifMpeg4Options2();
        public bool H264Flag { get; set; }
        public OnvifH264Options2 H264 { get; set; } = new OnvifH264Options2();
    }

    /// <summary>
    /// Uses composition, not inheritance: the base options sit under JpegOptions. From the
    /// top-level options, the resolution list is reached as
    /// Extension.JPEG.JpegOptions.ResolutionsAvailable.
    /// </summary>
    public class OnvifJpegOptions2
    {
        public OnvifJpegOptions JpegOptions { get; set; } = new OnvifJpegOptions();
        public OnvifIntRange BitrateRange { get; set; } = new OnvifIntRange();
    }

    public class OnvifMpeg4Options2
    {
        public OnvifMpeg4Options Mpeg4Options { get; set; } = new OnvifMpeg4Options();
        public OnvifIntRange BitrateRange { get; set; } = new OnvifIntRange();
    }

    public class OnvifH264Options2
    {
        public OnvifH264Options H264Options { get; set; } = new OnvifH264Options();
        public OnvifIntRange BitrateRange { get; set; } = new OnvifIntRange();
    }

    /// <summary>
    /// SourceToken is a plain string. Matching it to an OnvifVideoSource takes a string comparison
    /// against that class's Token, because no object reference is held.
    /// </summary>
    public class OnvifVideoSourceConfiguration
    {
        public string Name { get; set; } = "";
        public string Token { get; set; } = "";
        public string SourceToken { get; set; } = "";
        public OnvifIntRectangle Bounds { get; set; } = new OnvifIntRectangle();
        public bool ExtensionFlag { get; set; }
        public OnvifVideoSourceConfigurationExtension Extension { get; set; } = new OnvifVideoSourceConfigurationExtension();
        public int UseCount { get; set; }
    }

    public class OnvifVideoSourceConfigurationOptions
    {
        public OnvifIntRectangleRange BoundsRange { get; set; } = new OnvifIntRectangleRange();
        /// <summary>
        /// This count is stored beside the list rather than derived from it. Nothing updates it
        /// when VideoSourceTokensAvailable changes, so set both together.
        /// </summary>
        public int SizeVideoSourceTokensAvailable { get; set; }
        public List<string> VideoSourceTokensAvailable { get; set; } = [];
        public bool ExtensionFlag { get; set; }
        public OnvifVideoSourceConfigurationOptionsExtension Extension { get; set; } = new OnvifVideoSourceConfigurationOptionsExtension();
    }

    public class OnvifIntRectangleRange
    {
        public OnvifIntRange XRange { get; set; } = new OnvifIntRange();
        public OnvifIntRange YRange { get; set; } = new OnvifIntRange();
        public OnvifIntRange WidthRange { get; set; } = new OnvifIntRange();
        public OnvifIntRange HeightRange { get; set; } = new OnvifIntRange();
    }

    public class OnvifVideoSourceConfigurationOptionsExtension
    {
        public bool RotateFlag { get; set; }
        public OnvifRotateOptions Rotate { get; set; } = new OnvifRotateOptions();
    }

    /// <summary>
    /// Rotate modes are separate bools here, while OnvifRotate.Mode holds a single enum value.
    /// </summary>
    public class OnvifRotateOptions
    {
        public bool RotateMode_OFF { get; set; }
        public bool RotateMode_ON { get; set; }
        public bool RotateMode_AUTO { get; set; }
        public bool DegreeListFlag { get; set; }
        /// <summary>
        /// This count is stored separately from DegreeList, and nothing here keeps it equal to
        /// DegreeList.Count.
        /// </summary>
        public int SizeDegreeList { get; set; }
        public List<int> DegreeList { get; set; } = [];
    }

    public class OnvifIntRectangle
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public class OnvifVideoSourceConfigurationExtension
    {
        public bool RotateFlag { get; set; }
        public OnvifRotate Rotate { get; set; } = new OnvifRotate();
    }

    public class OnvifRotate
    {
        /// <summary>
        /// Degree defaults to 0 and pairs with DegreeFlag. Mode is an enum with no flag.
        /// </summary>
        public bool DegreeFlag { get; set; }
        public OnvifRotateMode Mode { get; set; }
        public int Degree { get; set; }
    }

    /// <summary>
    /// IdleState is an enum guarded by IdleStateFlag, and Token is the only identifier on the
    /// input.
    /// </summary>
    public class OnvifDigitalInput
    {
        public string Token { get; set; } = "";
        public bool IdleStateFlag { get; set; }
        public OnvifDigitalIdleState IdleState { get; set; }
    }

    /// <summary>
    /// Properties is created with the output. Inside it, Mode and IdleState are unflagged enums
    /// that default to their zero members, and DelayTime is a bare int whose unit is not recorded
    /// here.
    /// </summary>
    public class OnvifRelayOutput
    {
        public string Token { get; set; } = "";
        public OnvifRelayOutputSettings Properties { get; set; } = new OnvifRelayOutputSettings();
    }

    public class OnvifRelayOutputSettings
    {
        public OnvifRelayMode Mode { get; set; }
        public int DelayTime { get; set; }
        public OnvifRelayIdleState IdleState { get; set; }
    }

}
