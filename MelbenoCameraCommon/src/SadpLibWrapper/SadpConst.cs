/*
 * Error codes of the SADP library, offset from a 2000 base; HikCamDetector compares raw error
 * values against 2002 and 2004 from this set.
 */
namespace Melbeno.CameraCommon.SadpLibWrapper;

public class SadpConst
{
    public const int SADP_ERROR_BASE = 2000;
    public const int SADP_NOERROR = 0;
    public const int SADP_ALLOC_RESOURCE_ERROR = SADP_ERROR_BASE + 1;
    public const int SADP_NOT_START_ERROR = SADP_ERROR_BASE + 2;
    public const int SADP_NO_ADAPTER_ERROR = SADP_ERROR_BASE + 3;
    public const int SADP_GET_ADAPTER_FAIL_ERROR = SADP_ERROR_BASE + 4;
    public const int SADP_PARAMETER_ERROR = SADP_ERROR_BASE + 5;
    public const int SADP_OPEN_ADAPTER_FAIL_ERROR = SADP_ERROR_BASE + 6;
}
