/*
 * Makes the WinPCap packet-capture files and the NPF driver service available, and removes what it
 * added. InstallWinPCap checks for rpcapd.exe under Program Files; if that file can't be opened,
 * CopyFiles writes the embedded driver, DLLs and rpcapd.exe into the system folders and
 * NeedRemoveWinPCap is set. The NPF service is then registered and started either way. ReleaseFile
 * records each path that was missing before the write, and UninstallWinPCap deletes only those
 * recorded paths through DeleteFiles, so files that were there beforehand are kept.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Melbeno.CameraCommon.SadpLibWrapper.Properties;
using Melbeno.Log;

namespace Melbeno.CameraCommon.SadpLibWrapper;

public class WinPCapWrapper
{
    private static readonly ILogger Logger = LogService.GetLogger();

    /// <summary>
    /// Turns off System32 redirection for the calling thread, so a 32-bit process reaches the
    /// native System32 instead of SysWOW64.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern bool Wow64DisableWow64FsRedirection(ref IntPtr ptr);

    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern bool Wow64RevertWow64FsRedirection(IntPtr ptr);
    /// <summary>
    /// Set only when this instance copied the files; it gates DeleteFiles.
    /// </summary>
    private bool NeedRemoveWinPCap { get; set; }
    /// <summary>
    /// Paths this instance created, filled by ReleaseFile and drained by DeleteReleasedFile.
    /// </summary>
    private readonly System.Collections.Generic.List<string> _releasedFiles = new System.Collections.Generic.List<string>();

    #region 公开属性及方法

    public void InstallWinPCap()
    {
        try
        {
            NeedRemoveWinPCap = false;
            // Presence is judged solely by whether rpcapd.exe can be opened.
            if (!IsWinPCapInstalled())
            {
                CopyFiles();
                NeedRemoveWinPCap = true;
            }

            // Runs even when WinPCap was already present.
            StartNpfService();
        }
        catch (Exception e)
        {
            Logger.Error(e.Message);
        }
    }

    private void CopyFiles()
    {
        try
        {
            if (Environment.Is64BitOperatingSystem)
            {
                var ptr = IntPtr.Zero;
                // The 64-bit driver and DLLs are written only if redirection could be turned off;
                // otherwise they are skipped, while the 32-bit copies below still happen.
                if (Wow64DisableWow64FsRedirection(ref ptr))
                {
                    // The System path string is the same either way; with redirection off, writes
                    // to it reach the native folder instead of SysWOW64.
                    var destPath = Environment.GetFolderPath(Environment.SpecialFolder.System);
                    ReleaseFile(Resources.npf64, destPath + @"\drivers\npf.sys");
                    ReleaseFile(Resources.wpcap64, destPath + @"\wpcap.dll");
                    ReleaseFile(Resources.Packet64, destPath + @"\Packet.dll");
                    // Redirection is restored right after the 64-bit files, before the SysWOW64
                    // writes.
                    Wow64RevertWow64FsRedirection(ptr);
                }

                // On a 64-bit OS SystemX86 is SysWOW64, which receives the 32-bit wpcap and
                // Packet.
                ReleaseFile(Resources.wpcap, Environment.GetFolderPath(Environment.SpecialFolder.SystemX86) + @"\wpcap.dll");
                ReleaseFile(Resources.Packet, Environment.GetFolderPath(Environment.SpecialFolder.SystemX86) + @"\Packet.dll");

            }
            else
            {
                ReleaseFile(Resources.npf, Environment.GetFolderPath(Environment.SpecialFolder.System) + @"\drivers\npf.sys");
                ReleaseFile(Resources.wpcap, Environment.GetFolderPath(Environment.SpecialFolder.System) + @"\wpcap.dll");
                ReleaseFile(Resources.Packet, Environment.GetFolderPath(Environment.SpecialFolder.System) + @"\Packet.dll");
            }

            // On a 32-bit OS SystemX86 is the same folder as System.
            ReleaseFile(Resources.pthreadVC, Environment.GetFolderPath(Environment.SpecialFolder.SystemX86) + @"\pthreadVC.dll");
            ReleaseFile(Resources.WanPacket, Environment.GetFolderPath(Environment.SpecialFolder.SystemX86) + @"\wanpacket.dll");

            // The folder must exist before rpcapd.exe is written into it; that file is what
            // IsWinPCapInstalled looks for on the next install.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + @"\WinPCap");
            ReleaseFile(Resources.rpcapd, Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + @"\WinPCap\rpcapd.exe");
        }
        catch (Exception e)
        {
            Logger.Error(e.Message);
        }
    }

    /// <summary>
    /// Mirrors CopyFiles for the files it wrote, but the 32-bit wpcap and Packet in SysWOW64 are not
    /// deleted. The first failing delete aborts the rest. The driver file may still be in use by the
    /// running service.
    /// </summary>
    private void DeleteFiles()
    {
        try
        {
            if (Environment.Is64BitOperatingSystem)
            {
                var ptr = IntPtr.Zero;
                if (Wow64DisableWow64FsRedirection(ref ptr))
                {
                    var destPath = Environment.GetFolderPath(Environment.SpecialFolder.System);
                    try
                    {
                        DeleteReleasedFile(destPath + @"\drivers\npf.sys");
                        DeleteReleasedFile(destPath + @"\wpcap.dll");
                        DeleteReleasedFile(destPath + @"\Packet.dll");
                    }
                    finally
                    {
                        // The finally restores redirection even when a delete throws.
                        Wow64RevertWow64FsRedirection(ptr);
                    }
                }
            }
            else
            {
                DeleteReleasedFile(Environment.GetFolderPath(Environment.SpecialFolder.System) + @"\drivers\npf.sys");
                DeleteReleasedFile(Environment.GetFolderPath(Environment.SpecialFolder.System) + @"\wpcap.dll");
                DeleteReleasedFile(Environment.GetFolderPath(Environment.SpecialFolder.System) + @"\Packet.dll");
            }

            DeleteReleasedFile(Environment.GetFolderPath(Environment.SpecialFolder.SystemX86) + @"\pthreadVC.dll");
            DeleteReleasedFile(Environment.GetFolderPath(Environment.SpecialFolder.SystemX86) + @"\wanpacket.dll");

            DeleteReleasedFile(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + @"\WinPCap\rpcapd.exe");
            // Non-recursive, so it throws when the folder still holds anything, and the catch logs
            // it.
            Directory.Delete(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + @"\WinPCap");
        }
        catch (Exception e)
        {
            Logger.Error(e.Message);
        }
    }


    /// <summary>
    /// ReleaseDll leaves a file that is already there, so only a file that was missing is recorded
    /// as written by this instance.
    /// </summary>
    private void ReleaseFile(byte[] data, string path)
    {
        if (!File.Exists(path))
        {
            // Recorded before the write, so a path whose write then fails is still listed;
            // File.Delete on a missing file does nothing.
            _releasedFiles.Add(path);
        }
        DependenceInstaller.ReleaseDll(data, path);
    }

    private void DeleteReleasedFile(string path)
    {
        // Remove returns false for unrecorded paths, so preexisting files are never deleted and
        // each path is deleted at most once.
        if (_releasedFiles.Remove(path))
        {
            File.Delete(path);
        }
    }

    private bool IsWinPCapInstalled()
    {
        var fileName = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + @"\WinPCap\rpcapd.exe";
        try
        {
            // The file is opened and closed at once; any failure, including a locked or
            // inaccessible file, counts as not installed and is logged as an error.
            using (File.OpenRead(fileName))
            {
            }
            return true;
        }
        catch (Exception e)
        {
            Logger.Error(e.Message);
            return false;
        }
    }

    public bool StartNpfService()
    {
        var serviceHelper = new ServiceHelper();
        var driverPath = Environment.GetFolderPath(Environment.SpecialFolder.System) + @"\drivers\npf.sys";
        Logger.Info(driverPath);
        // Registers the driver service named NPF on every call; if it already exists, the create
        // failure is only logged.
        serviceHelper.InstallService(driverPath, @"NPF", "Netgroup Packet Filter");
        // Service names are case-insensitive, so "npf" finds the NPF service registered just
        // above.
        return ServiceControl.StartService(@"npf");
    }


    public void UninstallWinPCap()
    {
        // Only files this instance wrote are removed; the NPF service itself stays registered.
        if (NeedRemoveWinPCap)
            DeleteFiles();
    }
    #endregion
}
