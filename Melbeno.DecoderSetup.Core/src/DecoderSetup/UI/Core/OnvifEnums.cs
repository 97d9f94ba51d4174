namespace DecoderSetup.UI.Core
{
    // The types of the ONVIF settings that OnvifProfile and OnvifCameraInfo hold; no code names a
    // member of them yet.
    public enum OnvifVideoEncoding { }

    public enum OnvifH264Profile { }

    public enum OnvifMpeg4Profile { }

    public enum OnvifRet { }

    public enum OnvifIrCutFilterMode { }

    public enum OnvifBacklightCompensationMode { }

    public enum OnvifExposureMode { }

    public enum OnvifExposurePriority { }

    public enum OnvifAutoFocusMode { }

    public enum OnvifWideDynamicMode { }

    public enum OnvifWhiteBalanceMode { }

    public enum OnvifSetDateTimeType { }

    public enum OnvifRotateMode { }

    public enum OnvifDigitalIdleState { }

    public enum OnvifRelayMode { }

    public enum OnvifRelayIdleState { }
}
