/*
 * Saves a registry key to a file and restores a key from a file through the native RegSaveKeyEx
 * and RegRestoreKey calls. Saving needs the backup privilege, and restoring needs both backup and
 * restore. Each operation enables the privileges it needs on the current process inside a
 * PrivilegeEnabler scope, then calls the API. A nonzero result becomes a Win32Exception carrying
 * the system's message text. A Win32Exception passes through unchanged, and any other exception is
 * wrapped in an InvalidOperationException that names the key. If a privilege can't be enabled, the
 * method returns false without calling the API.
 */
namespace Melbeno.Utils;

using Microsoft.Win32;
using PInvoke;
using ProcessPrivileges;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;

public class RegistryHelper
{

    public static bool BackupRegKeyToFile(RegistryKey key, string fileName,
        RegistryExportKeyFormat flags, bool overrideFile = true)
    {
        bool returnValue = false;
        try
        {
            using (PrivilegeEnabler p = new PrivilegeEnabler(Process.GetCurrentProcess()))
            {
                if (SetPrivileges(p, new[] { Privilege.Backup }))
                {
                    // When overrideFile is false and the file exists, this throws IOException,
                    // which the outer catch wraps in InvalidOperationException.
                    DeleteExistingFile(fileName, overrideFile);
                    // A result of zero means success. Any other value is a system error code that
                    // is passed to RetrieveErrorMessage.
                    int result = Win32.RegSaveKeyEx(key.Handle, fileName, IntPtr.Zero, (int)flags);
                    if (result != 0)
                    {
                        StringBuilder message = RetrieveErrorMessage(result);
                        throw new Win32Exception(result, message.ToString());
                    }
                    returnValue = true;
                }
            }
        }
        catch (Win32Exception)
        {
            throw;
        }
        catch (Exception e)
        {
            throw new InvalidOperationException(String.Format("Failed to Export RegKey to File\r\n{0}", key.Name), e);
        }
        return returnValue;
    }

    public static bool RestoreRegKeyFromFile(RegistryKey key, string fileName,RegistryRestoreKeyFormat flags)
    {
        bool returnValue = false;
        try
        {
            using (PrivilegeEnabler p = new PrivilegeEnabler(Process.GetCurrentProcess()))
            {
                Privilege[] privileges = { Privilege.Backup, Privilege.Restore };
                if (SetPrivileges(p, privileges))
                {
                    int result = Win32.RegRestoreKey(key.Handle, fileName, (int)flags);
                    if (result != 0)
                    {
                        StringBuilder message = RetrieveErrorMessage(result);
                        throw new Win32Exception(result, message.ToString());
                    }
                    returnValue = true;
                }
            }
        }
        catch (Win32Exception)
        {
            throw;
        }
        catch (Exception e)
        {
            throw new InvalidOperationException(String.Format("Failed to Export RegKey to File\r\n{0}", key.Name), e);
        }
        return returnValue;
    }

    private static bool SetPrivileges(PrivilegeEnabler privilegeSetter, System.Collections.Generic.IEnumerable<Privilege> privilegeValues)
    {
        bool returnValue = true;
        foreach (Privilege p in privilegeValues)
        {
            // Only privileges that are disabled get changed, so ones already enabled count as
            // success. The result is true only if every change reports PrivilegeModified.
            if (Process.GetCurrentProcess().GetPrivilegeState(p) == PrivilegeState.Disabled)
            {
                bool returnedValue = privilegeSetter.EnablePrivilege(p) == AdjustPrivilegeResult.PrivilegeModified;
                returnValue &= returnedValue;
            }
        }
        return returnValue;
    }

    private static void DeleteExistingFile(string fileName, bool overrideFile)
    {
        if (File.Exists(fileName))
        {
            if (overrideFile)
            {
                File.Delete(fileName);
            }
            else
            {
                throw new IOException(String.Format("File\t{0} exist and cannot be override", fileName));
            }
        }
    }

    private static StringBuilder RetrieveErrorMessage(int errorCode)
    {
        // The system text for the code is written into a buffer of 101 characters, which becomes
        // the exception message.
        StringBuilder msgBuffer = new StringBuilder(101);
        Win32.FormatMessage(Win32.FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, (uint)errorCode, 0, msgBuffer, (uint)msgBuffer.Capacity, null);
        return msgBuffer;
    }

    public static IntPtr GetRegistryHandle(RegistryKey registryKey)
    {
        // Exposes the raw OS handle behind the key's SafeHandle, which is valid only while the key
        // stays open.
        return registryKey.Handle.DangerousGetHandle();
    }
}
