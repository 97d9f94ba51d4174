/*
 * Starts or stops a Windows service by name through ServiceController, waiting up to 10 seconds
 * for the target state. Each method reports whether the service ends in that state.
 */
using System;
using System.ServiceProcess;

namespace Melbeno.CameraCommon.SadpLibWrapper;

public class ServiceControl
{
    public static bool StartService(string serviceName)
    {
        var bRet = true;
        try
        {
            using (var service = new ServiceController(serviceName))
            {
                // Only a stopped service is started; one in a pending state is not waited on, so
                // the result reflects its state at that moment.
                if (service.Status == ServiceControllerStatus.Stopped)
                {
                    service.Start();
                    service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(10));
                }

                bRet = service.Status == ServiceControllerStatus.Running;
            }
        }
        catch (Exception ex)
        {
        }

        return bRet;
    }

    public static bool StopService(string serviceName)
    {
        var bRet = true;
        try
        {
            using (var service = new ServiceController(serviceName))
            {
                if (service != null)
                {
                    // Only a running service is stopped; a service already stopped counts as
                    // success.
                    if (service.Status == ServiceControllerStatus.Running)
                    {
                        service.Stop();
                        service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(10));
                    }

                    bRet = service.Status == ServiceControllerStatus.Stopped;
                }
            }
        }
        catch (Exception ex)
        {
        }

        return bRet;
    }
}
