/*
 * Reboots the local Windows machine through the user32 ExitWindowsEx function. Reboot first
 * enables the shutdown privilege through PrivilegeUtil and only then makes the call, because
 * ExitWindowsEx needs that privilege held by the calling process. The two flag enums mirror the
 * bit values the function takes for its action and its reason.
 */
using System.Runtime.InteropServices;

using Melbeno.Common.Utils;

namespace ServiceUtil;

public static class ServerRebooter
{
    public const string SERVICE_NAME_SQL_SERVER = "mssql-server";

    /// <summary>
    /// Values are combined with OR; the Reboot call passes Reboot | Force, which is 0x02 | 0x04 =
    /// 0x06.
    /// </summary>
    [Flags]
    enum ExitWindows : uint
    {
        // ONE of the following five:
        LogOff = 0x00,
        ShutDown = 0x01,
        Reboot = 0x02,
        PowerOff = 0x08,
        RestartApps = 0x40,
        // plus AT MOST ONE of the following two:
        Force = 0x04,
        ForceIfHung = 0x10,
    }

    /// <summary>
    /// A reason combines a major value in the high word, a minor value in the low word and optional
    /// flag bits at the top, e.g. MajorSoftware | MinorUpgrade | FlagPlanned = 0x80030003.
    /// </summary>
    [Flags]
    enum ShutdownReason : uint
    {
        MajorApplication = 0x00040000,
        MajorHardware = 0x00010000,
        MajorLegacyApi = 0x00070000,
        MajorOperatingSystem = 0x00020000,
        MajorOther = 0x00000000,
        MajorPower = 0x00060000,
        MajorSoftware = 0x00030000,
        MajorSystem = 0x00050000,

        MinorBlueScreen = 0x0000000F,
        MinorCordUnplugged = 0x0000000b,
        MinorDisk = 0x00000007,
        MinorEnvironment = 0x0000000c,
        MinorHardwareDriver = 0x0000000d,
        MinorHotfix = 0x00000011,
        MinorHung = 0x00000005,
        MinorInstallation = 0x00000002,
        MinorMaintenance = 0x00000001,
        MinorMMC = 0x00000019,
        MinorNetworkConnectivity = 0x00000014,
        MinorNetworkCard = 0x00000009,
        MinorOther = 0x00000000,
        MinorOtherDriver = 0x0000000e,
        MinorPowerSupply = 0x0000000a,
        MinorProcessor = 0x00000008,
        MinorReconfig = 0x00000004,
        MinorSecurity = 0x00000013,
        MinorSecurityFix = 0x00000012,
        MinorSecurityFixUninstall = 0x00000018,
        MinorServicePack = 0x00000010,
        MinorServicePackUninstall = 0x00000016,
        MinorTermSrv = 0x00000020,
        MinorUnstable = 0x00000006,
        MinorUpgrade = 0x00000003,
        MinorWMI = 0x00000015,

        FlagUserDefined = 0x40000000,
        FlagPlanned = 0x80000000
    }

    /// <summary>
    /// SetLastError lets Marshal.GetLastWin32Error report why a call failed; the bool result is
    /// true on success.
    /// </summary>
    [DllImport("user32.dll", SetLastError = true)]
    static extern bool ExitWindowsEx(ExitWindows uFlags, ShutdownReason dwReason);

    public static void Reboot()
    {
        Melbeno.Common.Utils.PrivilegeUtil.EnablePrivilege(PrivilegeUtil.SE_SHUTDOWN_NAME);
        // Force closes applications without waiting for them. MajorOther is zero, so no major,
        // minor or planned bits are sent.
        ExitWindowsEx(ExitWindows.Reboot | ExitWindows.Force, ShutdownReason.MajorOther);
    }
}
