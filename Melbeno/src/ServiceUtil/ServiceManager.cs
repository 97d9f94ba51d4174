/*
 * Starts, stops, restarts and queries Windows services by name, logging around
 * ServiceManagerWindows. Start, stop and running-state calls catch every exception, log it through
 * Serilog and return normally, so callers see no error. RestartService lets exceptions from
 * ServiceManagerWindows propagate. The bulk methods walk one of two fixed name lists, skip names
 * that ServiceExists does not find, and act on each remaining service one at a time in list order.
 */
using System.ServiceProcess;

using Serilog;

namespace ServiceUtil;

public class ServiceManager
{
    public const string SERVICE_NAME_SERVER = "MELBENO Server Service";
    public const string SERVICE_NAME_ACTIVE_DIRECTORY_MANAGER = "MELBENO Active Directory Manager";
    public const string SERVICE_NAME_DATA_MANAGER = "MELBENO Data Manager Service";
    public const string SERVICE_NAME_INTEGRITY = "MELBENO Integrity Service";
    public const string SERVICE_NAME_MEDIA_SERVER = "MELBENO Media Server Service";
    public const string SERVICE_NAME_REMOTE_REGISTRATION = "MELBENO Remote Registration Service";
    public const string SERVICE_NAME_SCAVENGER = "MELBENO Scavenger Service";
    public const string SERVICE_NAME_SMART_SEARCH = "MELBENO Smart Search Service";
    public const string SERVICE_NAME_STREAM_SERVER = "MELBENO Stream Server Service";
    public const string SERVICE_NAME_UPDATE = "MELBENO Update Service";
    public const string SERVICE_NAME_VPOS = "V-POS Service";
    public const string SERVICE_NAME_DEVICE = "MELBENO Device Service";
    public const string SERVICE_NAME_ANALOG_CAPTURE = "MELBENO Analog Capture Service";

    /// <summary>
    /// The main server service is listed last, so StartAllMelbenoServices starts it after the
    /// support services and StopAllMelbenoServices stops it after them.
    /// </summary>
    static readonly List<string> allMelbenoServices = new List<string>{
        SERVICE_NAME_ACTIVE_DIRECTORY_MANAGER,
        SERVICE_NAME_DATA_MANAGER,
        SERVICE_NAME_INTEGRITY,
        SERVICE_NAME_MEDIA_SERVER,
        SERVICE_NAME_REMOTE_REGISTRATION,
        SERVICE_NAME_SCAVENGER,
        SERVICE_NAME_SMART_SEARCH,
        SERVICE_NAME_STREAM_SERVER,
        SERVICE_NAME_UPDATE,
        SERVICE_NAME_VPOS,
        SERVICE_NAME_DEVICE,
        SERVICE_NAME_ANALOG_CAPTURE,
        SERVICE_NAME_SERVER,
    };

    /// <summary>
    /// Holds the same names as allMelbenoServices except the main server service, so these can be
    /// cycled while it stays up.
    /// </summary>
    static readonly List<string> melbenoServerSupportServices = new List<string>{
        SERVICE_NAME_ACTIVE_DIRECTORY_MANAGER,
        SERVICE_NAME_DATA_MANAGER,
        SERVICE_NAME_INTEGRITY,
        SERVICE_NAME_MEDIA_SERVER,
        SERVICE_NAME_REMOTE_REGISTRATION,
        SERVICE_NAME_SCAVENGER,
        SERVICE_NAME_SMART_SEARCH,
        SERVICE_NAME_STREAM_SERVER,
        SERVICE_NAME_UPDATE,
        SERVICE_NAME_VPOS,
        SERVICE_NAME_DEVICE,
        SERVICE_NAME_ANALOG_CAPTURE,
    };

    /// <summary>
    /// Compares the name by exact, case-sensitive equality with each installed service's
    /// ServiceName. Any failure while listing services is logged and reported as false.
    /// </summary>
    public static bool ServiceExists(string serviceName)
    {
        try
        {
            return ServiceController.GetServices().Any(x => x.ServiceName == serviceName);
        }
        catch (Exception ex)
        {
            Log.Error("ServiceExists: " + ex.ToString());
            return false;
        }
    }

    /// <summary>
    /// Uses the default 30-second wait. A timeout or unknown name surfaces from
    /// ServiceManagerWindows as an exception and is logged as a warning.
    /// </summary>
    public static void StartService(string serviceName)
    {
        try
        {
            ServiceManagerWindows.StartService(serviceName);
        }
        catch (Exception ex)
        {
            Log.Warning("Failed to start service: " + ex.ToString());
        }
    }

    public static void StopService(string serviceName)
    {
        try
        {
            ServiceManagerWindows.StopService(serviceName);
        }
        catch (Exception ex)
        {
            Log.Warning("Failed to stop service: " + ex.ToString());
        }
    }

    /// <summary>
    /// Each step has its own timeout, so the default can block for up to 60 seconds in total. If
    /// the stop throws, the start is not attempted and the exception reaches the caller.
    /// </summary>
    public static void RestartService(string serviceName, int timeoutSeconds = 30)
    {
        ServiceManagerWindows.StopService(serviceName, timeoutSeconds);
        ServiceManagerWindows.StartService(serviceName, timeoutSeconds);
    }

    /// <summary>
    /// Returns false both when the service is not running and when the query fails, so callers
    /// cannot tell the two apart.
    /// </summary>
    public static bool IsServiceRunning(string serviceName)
    {
        try
        {
            return ServiceManagerWindows.IsServiceRunning(serviceName);
        }
        catch (Exception ex)
        {
            Log.Warning("Failed to determine if service is running: " + ex.ToString());
        }

        return false;
    }

    public static void StartAllMelbenoServices()
    {
        // ServiceExists enumerates all installed services again for every name in the list.
        foreach (var service in allMelbenoServices.Where(s => ServiceExists(s)))
        {
            StartService(service);
        }
    }

    public static void StopAllMelbenoServices()
    {
        foreach (var service in allMelbenoServices.Where(s => ServiceExists(s)))
        {
            StopService(service);
        }
    }

    /// <summary>
    /// Leaves the main server service untouched, so it keeps running while its support services are
    /// cycled.
    /// </summary>
    public static void StartMelbenoServerSupportServices()
    {
        foreach (var service in melbenoServerSupportServices.Where(s => ServiceExists(s)))
        {
            StartService(service);
        }
    }

    public static void StopMelbenoServerSupportServices()
    {
        foreach (var service in melbenoServerSupportServices.Where(s => ServiceExists(s)))
        {
            StopService(service);
        }
    }
}
