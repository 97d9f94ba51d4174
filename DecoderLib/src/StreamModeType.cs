/*
 * Four stream address kinds, valued 0 to 3; CameraSettings sets only IP and URL.
 */
namespace DecoderLib
{
    public enum StreamModeType
    {
        Invalid = 0, IP = 1, URL = 2, Ddns = 3
    };
}
