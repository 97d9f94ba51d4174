/*
 * Thin managed binding over Sadp.dll in the application directory: each public method resolves one
 * exported function through DllInvoker on every call and returns its result, or -1 when the export
 * can't be resolved. The library reports success as 1 and failures through GetLastError. Start
 * keeps the callback in a static field so the delegate handed to native code is not
 * garbage-collected while the library can still call it.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;
using System.Runtime.Intrinsics.Arm;
using Melbeno.CameraCommon.CameraHelper;


namespace Melbeno.CameraCommon.SadpLibWrapper;

public class SadpWrapper
{
    private readonly DllInvoker _invoker;

    /// <summary>
    /// Static, so a later Start on any wrapper replaces the delegate an earlier one registered.
    /// </summary>
    private static Messagecallback cb;

    public SadpWrapper()
    {
        _invoker = new DllInvoker(AppDomain.CurrentDomain.BaseDirectory + "Sadp.dll");
    }

    public int GetLastError()
    {
        var api = (GetLastErrorApi)_invoker.Invoke("SADP_GetLastError", typeof(GetLastErrorApi));
        return api != null ? (int)api() : -1;
    }

    public int ChangeIpInfo(string mac, string psd, ref SADP_DEV_NET_PARAM netConfig)
    {
        var api = (ChangeIpApi)_invoker.Invoke("SADP_ModifyDeviceNetParam", typeof(ChangeIpApi));
        return api != null ? api(mac, psd, ref netConfig) : -1;
    }

    public delegate int Messagecallback(ref SADP_DEVICE_INFO lpDeviceInfo, IntPtr pUserData);

    public int Start(Messagecallback action)
    {
        // action.Invoke makes a new delegate over the same method; holding it in cb keeps it alive
        // for the library.
        cb = action.Invoke;

        var api = (StartApi)_invoker.Invoke("SADP_Start_V30", typeof(StartApi));
        // bInstallNPF is passed as 0, so the library is not asked to install NPF itself, and no
        // user data is passed.
        var user = (IntPtr)0;
        return api != null ? api(cb, 0, user) : -1;
    }

    public int Stop()
    {
        var api = (StopApi)_invoker.Invoke("SADP_Stop", typeof(StopApi));
        return api != null ? api() : -1;
    }

    public int Refresh()
    {
        var api = (RefreshApi)_invoker.Invoke("SADP_SendInquiry", typeof(RefreshApi));
        return api != null ? api() : -1;
    }

    public int ActivateDecoder(string sDevSerialNo, string sNewPassword)
    {
        var api = (ActivateApi)_invoker.Invoke("SADP_ActivateDevice", typeof(ActivateApi));
        return api != null ? api(sDevSerialNo, sNewPassword) : -1;
    }

    public int CleanUp()
    {
        var api = (CleanUpApi)_invoker.Invoke("SADP_Clearup", typeof(CleanUpApi));
        return api != null ? (int)api() : -1;
    }

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate uint GetLastErrorApi();

    /// <summary>
    /// Ansi marshalling passes the MAC and password as narrow C strings.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    private delegate int ChangeIpApi(
        [MarshalAs(UnmanagedType.LPStr)] string sMac,
        [MarshalAs(UnmanagedType.LPStr)] string sPassword,
        ref SADP_DEV_NET_PARAM netConfig);

    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    private delegate int StartApi(
        Messagecallback pDeviceFindCallBack,
        int bInstallNPF,
        IntPtr pUserData);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate int StopApi();

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate int RefreshApi();

    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
    private delegate int ActivateApi(string sDevSerialNO, string sCommand);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate uint CleanUpApi();
}
