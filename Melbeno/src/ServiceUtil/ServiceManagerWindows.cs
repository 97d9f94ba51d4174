/*
 * Controls Windows services through ServiceController. Start and stop act only when the service is
 * not already in the target state, then block until it reaches that state or the timeout passes.
 * Every failure, including a timeout or an unknown name, is rethrown as a plain Exception whose
 * message is just the service name.
 */
using System;

using System.ServiceProcess;

namespace ServiceUtil;

public class ServiceManagerWindows
{
    public static void StartService(string serviceName, int timeoutSeconds = 30)
    {
        try
        {
            using (var service = new ServiceController(serviceName))
            {
                if (service.Status != ServiceControllerStatus.Running)
                {
                    service.Start();
                    // WaitForStatus throws a timeout exception if Running is not reached within
                    // timeoutSeconds; the catch below turns it into the name-only exception.
                    service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(timeoutSeconds));
                }
            }
        }
        catch (Exception)
        {
            // The inner exception is not attached, so only the service name reaches the caller.
            throw new Exception(serviceName);
        }
    }

    public static void StopService(string serviceName, int timeoutSeconds = 30)
    {
        try
        {
            using (var service = new ServiceController(serviceName))
            {
                if (service.Status != ServiceControllerStatus.Stopped)
                {
                    service.Stop();
                    service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(timeoutSeconds));
                }
            }
        }
        catch (Exception)
        {
            throw new Exception(serviceName);
        }
    }

    /// <summary>
    /// Both steps use the default 30-second timeout. If the stop throws, the start is not reached.
    /// </summary>
    public static void RestartService(string serviceName)
    {
        StopService(serviceName);
        StartService(serviceName);
    }

    public static bool IsServiceRunning(string serviceName)
    {
        try
        {
            using (var service = new ServiceController(serviceName))
            {
                // Only Running counts, so StartPending or Paused report false.
                return service.Status == ServiceControllerStatus.Running;
            }
        }
        catch (Exception)
        {
            throw new Exception(serviceName);
        }
    }
}
