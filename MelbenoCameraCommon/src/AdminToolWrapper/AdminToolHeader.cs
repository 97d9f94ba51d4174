/*
 * API mode values for SetApiMode, and the fixed length of the network array.
 */
namespace Melbeno.CameraCommon.AdminToolWrapper
{
    public class AdminToolHeader
    {
        public const int ADM_API1 = 1;
        public const int ADM_API2 = 2;
        public const int MAX_NETWORK = 20;
    }
}
