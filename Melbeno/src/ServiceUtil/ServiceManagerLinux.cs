using System.Diagnostics;

using Serilog;

namespace ServiceUtil;

/// <summary>
/// Wraps "sudo systemctl" calls; the sudo rules must allow systemctl to run without a password
/// prompt.
/// </summary>
public class ServiceManagerLinux
{
    private static string[] _services;
    private static ServiceManagerLinux _instance;

    /**
     * @brief Get all available services
     * @return Array of string all available services
     **/
    public string[] GetServices => _services;

    public enum ActiveStatus
    {
        active,
        inactive,
        failed
    }

    /**
     * @brief Get instance of ServiceManagerLinux
     **/
    public static ServiceManagerLinux GetInstance()
    {
        // The check is not locked, so concurrent first calls can each build an instance and each
        // run list-units.
        if (_instance == null)
        {
            _instance = new ServiceManagerLinux();
            _instance.GetAllServices();
        }

        return _instance;
    }

    /**
     * @brief Start service on linux
     * @param serviceName Name of linux service
     **/
    public static void StartService(string serviceName)
    {
        Log.Information("StartService('" + serviceName + "')");
        if (!String.IsNullOrEmpty(serviceName))
        {
            ExecuteServiceAction("start",serviceName);
            // Polls up to 6 times, 5 seconds apart, so this blocks the caller for at most about 30
            // seconds before logging failure.
            for (int i = 0; i < 6; i++)
            {
                if(GetActiveStatus(serviceName) == ActiveStatus.active)
                {
                    return;
                }
                System.Threading.Thread.Sleep(5000);
            }

            // state not changed after 30 seconds
            Log.Error("Failed start service: " + serviceName);
        }
    }

    /**
     * @brief Stop service on linux
     * @param serviceName Name of service linux
     **/
    public static void StopService(string serviceName)
    {
        Log.Information("StopService('" + serviceName + "')");
        
        if (!String.IsNullOrEmpty(serviceName))
        {
            ExecuteServiceAction("stop",serviceName);

            for (int i = 0; i < 6; i++)
            {
                // Any state other than active counts as stopped here, including failed.
                if(GetActiveStatus(serviceName) != ActiveStatus.active)
                {
                    return;
                }
                System.Threading.Thread.Sleep(5000);
            }
            
            // state not changed after 30 seconds
            Log.Error("Failed Stop service: " + serviceName);
        }
    }

    /**
     * @brief Restart service on linux
     * @param serviceName Name of service linux
     **/
    public static void RestartService(string serviceName)
    {
        Log.Information("RestartService('" + serviceName + "')");

        if (!String.IsNullOrEmpty(serviceName))
        {
            // Returns without polling, so the unit may still be starting when this returns.
            ExecuteServiceAction("restart", serviceName);
        }
    }

    /**
     * @brief Check if process of service is running
     **/
    public static bool IsServiceRunning(string serviceName)
    {
        if (!String.IsNullOrEmpty(serviceName))
        {
            // Matches process names, not unit names, so a unit whose executable name differs from
            // the unit name reads as not running.
            var processesByName = Process.GetProcessesByName(serviceName);
            return processesByName.Length > 0;
        }

        return false;
    }

    /**
     * @brief Get all linux services name and save on _services
     **/
    private void GetAllServices()
    {
        string answer = ExecuteServiceAction("list-units","--type=service");
        // Each entry is a whole table row from systemctl output, including header and footer
        // lines, not just a unit name.
        _services = answer.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
    }

    private static string ExecuteServiceAction(string action, string service_name)
    {
        string answer = ExecuteSystemctl(action, service_name).ReadToEnd();
        // Only logged; the output text is still returned and callers go on as if the action ran.
        if (answer.Contains("Access denied"))
        {
            Log.Error("Access denied: " + service_name);
        }

        return answer;
    }

    private static TextReader ExecuteSystemctl(string action, string service_name) {
        Log.Information($"ExecuteSystemctl('{action}', '{service_name}')");
        ProcessStartInfo startInfo = new ProcessStartInfo();
        if (startInfo != null) {
            startInfo.FileName = "sudo";
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            startInfo.Arguments = $"/usr/bin/systemctl \"{action}\" \"{service_name}\"";
            using (var process = Process.Start(startInfo)) {
                if (process != null) {
                    // The output is read whole before waiting for exit, so a child whose output
                    // fills the pipe is not blocked; the process is released here.
                    var streamR = new StringReader(process.StandardOutput.ReadToEnd());
                    process.WaitForExit();
                    return streamR;
                }
            }
        }
        throw new Exception("Failed to create new ProcessStartInfo");
    }

    public static ActiveStatus GetActiveStatus(string service_name)
    {

        var status = ExecuteSystemctl("is-active",service_name).ReadToEnd();
        // Must be checked before "active", because "inactive" contains "active" as a substring.
        if (status.Contains("inactive"))
        {
            return ActiveStatus.inactive;
        }
        if (status.Contains("active"))
        {
            return ActiveStatus.active;
        }

        // Any other output, such as "failed", "activating" or "unknown", maps to failed.
        return ActiveStatus.failed;
    }
}
