/*
 * P/Invoke declarations for the Service Control Manager plus two helpers: InstallService registers
 * a driver file as a demand-start kernel-driver service, and UnInstallService marks a named
 * service for deletion. WinPCapWrapper uses InstallService to register npf.sys before starting it
 * through ServiceControl.
 */
using System;
using System.Runtime.InteropServices;
using Melbeno.Log;

namespace Melbeno.CameraCommon.SadpLibWrapper;

public class ServiceHelper
{
    private static readonly ILogger Logger = LogService.GetLogger();

    [DllImport("advapi32.dll")]
    public static extern IntPtr OpenSCManager(string lpMachineName, string lpSCDB, int scParameter);

    [DllImport("Advapi32.dll")]
    public static extern IntPtr CreateService(IntPtr SC_HANDLE, string lpSvcName, string lpDisplayName,
        int dwDesiredAccess, int dwServiceType, int dwStartType, int dwErrorControl, string lpPathName,
        string lpLoadOrderGroup, int lpdwTagId, string lpDependencies, string lpServiceStartName, string lpPassword);

    [DllImport("advapi32.dll")]
    public static extern void CloseServiceHandle(IntPtr SCHANDLE);

    [DllImport("advapi32.dll")]
    public static extern int StartService(IntPtr SVHANDLE, int dwNumServiceArgs, string lpServiceArgVectors);

    [DllImport("advapi32.dll", SetLastError = true)]
    public static extern IntPtr OpenService(IntPtr SCHANDLE, string lpSvcName, int dwNumServiceArgs);

    [DllImport("advapi32.dll")]
    public static extern int DeleteService(IntPtr SVHANDLE);

    [DllImport("kernel32.dll")]
    public static extern int GetLastError();

    public bool InstallService(string svcPath, string svcName, string svcDispName)
    {
        #region 常量声明

        var SC_MANAGER_CREATE_SERVICE = 0x00000002;
        var SERVICE_KERNEL_DRIVER = 0x00000001;
        var SERVICE_DEMAND_START = 0x00000003;
        var SERVICE_ERROR_NORMAL = 0x00000001;
        var STANDARD_RIGHTS_REQUIRED = 0xF0000;
        var LocalServiceControlManager = 0x00000001;
        var LocalServiceQueryConfig = 0x00000002;
        var LocalServiceChangeConfig = 0x00000004;
        var LocalServiceQueryStatus = 0x00000008;
        var LocalServiceEnumerateDependents = 0x00000010;
        var LocalServiceStart = 0x00000020;
        var LocalServiceStop = 0x00000040;
        var LocalServicePauseContinue = 0x00000080;
        var LocalServiceInterrogate = 0x00000100;
        // The bits 0x1 to 0x100 add up to 0x1FF, so with the standard rights the mask is 0xF01FF,
        // the value of SERVICE_ALL_ACCESS.
        var dwDesiredAccess = STANDARD_RIGHTS_REQUIRED | LocalServiceControlManager |
                              LocalServiceQueryConfig | LocalServiceChangeConfig |
                              LocalServiceQueryStatus | LocalServiceEnumerateDependents |
                              LocalServiceStart | LocalServiceStop |
                              LocalServicePauseContinue | LocalServiceInterrogate;
        #endregion

        try
        {
            // Opens the local Service Control Manager with only the create-service right.
            var serviceControlManager = OpenSCManager(null, null, SC_MANAGER_CREATE_SERVICE);
            if (serviceControlManager != IntPtr.Zero)
            {
                // A failed create, which includes a service that already exists, is only logged;
                // the method still returns true and the caller goes on to start the service.
                if (CreateService(serviceControlManager, svcName, svcDispName, dwDesiredAccess, SERVICE_KERNEL_DRIVER,
                        SERVICE_DEMAND_START, SERVICE_ERROR_NORMAL, svcPath, null, 0, null, null, null) ==
                    IntPtr.Zero)
                    Logger.Error("CreateService failed.");
                return true;
            }

            Logger.Error(@"OpenSCManager failed.");
            return false;
        }
        catch (Exception )
        {
            throw;
        }

    }

    public bool UnInstallService(string svcName)
    {
        var serviceControlManager = OpenSCManager(null,null, 0x40000000);
        if (serviceControlManager != IntPtr.Zero)
        {
            const int DELETE = 0x10000;
            // The third argument, named dwNumServiceArgs in the declaration, carries the requested
            // access right.
            var service = OpenService(serviceControlManager, svcName, DELETE);
            if (service != IntPtr.Zero)
            {
                // DeleteService returns nonzero on success; it marks the service for deletion,
                // which completes once the service is stopped and its handles are closed.
                if (DeleteService(service) != 0)
                {
                    CloseServiceHandle(serviceControlManager);
                    return true;
                }
                else
                {
                    CloseServiceHandle(serviceControlManager);
                    return false;
                }
            }
            return false;
        }
        return false;
    }


}
