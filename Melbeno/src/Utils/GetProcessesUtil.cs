/*
 * Passes straight through to Process.GetProcessesByName and returns every local process with the
 * given name.
 */
namespace Melbeno.Utils;

using System.Diagnostics;


public class GetProcessesUtil
{
    public static Process[] GetProcessesByName(string processName)
    {
        return Process.GetProcessesByName(processName);
    }
}
