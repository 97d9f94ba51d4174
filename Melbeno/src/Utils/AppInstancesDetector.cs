/*
 * Finds out whether another process of the same program is already running, and brings that
 * process's main window to the front. Both detection properties list the processes that share the
 * current process name and skip the current process by Id. Each stores the first match in
 * _preInstance. The stricter property also requires the same executable path, compared without
 * regard to case, and the same session. ActivatePreInstance runs that stricter check again before
 * it uses the stored process.
 */
namespace Melbeno.Utils;

using System;
using System.Diagnostics;
using System.Text;

using Melbeno.PInvoke;

public class AppInstancesDetector
{
    /// <summary>
    /// Set only as a side effect of reading either detection property, and stays null until one of
    /// them finds a match.
    /// </summary>
    private Process _preInstance = null;

    public bool IsAnotherInstanceRunning
    {
        get
        {
            bool returnValue = false;

            Process[] procs = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
            // A single result means that only the current process has this name, so the loop is
            // skipped and false is returned.
            if (procs.Length > 1)
            {
                Process current = Process.GetCurrentProcess();
                foreach (var p in procs)
                {
                    if (p.Id == current.Id)
                        continue;

                    // An empty path, returned when the process can't be opened or queried, never
                    // equals a real file name, so such a process is treated as not matching.
                    string path = GetExecutablePath(p);
                    if (path.Equals(current.MainModule.FileName, StringComparison.OrdinalIgnoreCase)
                        && p.SessionId == current.SessionId)
                    {
                        _preInstance = p;
                        returnValue = true;
                        break;
                    }
                }
            }
            return returnValue;
        }
    }

    private string GetExecutablePath(Process process)
    {
        // Before major version 6 the path comes straight from MainModule. From version 6 on, it is
        // read through a handle opened with limited query rights.
        if (Environment.OSVersion.Version.Major < 6)
        {
            return process.MainModule.FileName;
        }

        var buffer = new StringBuilder(1024);
        IntPtr hprocess = Win32.OpenProcess(Win32.ProcessAccessFlags.QueryLimitedInformation,
            false, process.Id);

        if (hprocess != IntPtr.Zero)
        {
            try
            {
                // size goes in as the buffer's capacity of 1024, and the call updates it to the
                // number of characters written.
                int size = buffer.Capacity;

                if (Win32.QueryFullProcessImageName(hprocess, 0, buffer, ref size))
                {
                    return buffer.ToString();
                }
            }
            finally
            {
                // Runs in finally, so the handle is closed whether the query succeeded or failed.
                Win32.CloseHandle((int)hprocess);
            }
        }
        return string.Empty;
    }
    public bool IsAnotherInstanceWithSameImageNameRunning
    {
        get
        {
            bool returnValue = false;
            Process[] procs = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
            if (procs.Length > 1)
            {
                Process current = Process.GetCurrentProcess();
                foreach (var p in procs)
                {
                    // Unlike IsAnotherInstanceRunning, this counts any other process with the
                    // name, whatever its path or session.
                    if (p.Id != current.Id)
                    {
                        _preInstance = p;
                        returnValue = true;
                        break;
                    }
                }
            }
            return returnValue;
        }
    }

    public void ActivatePreInstance(int showWindowType = 0)
    {
        if (IsAnotherInstanceRunning)
        {
            // _preInstance was set by the property read just above, so it refers to the instance
            // that matched.
            Win32.SetForegroundWindow(_preInstance.MainWindowHandle);
        }
    }
}
