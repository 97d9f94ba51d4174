/*
 * Adds registry backup and restore to RegistryKey as extension methods; each passes the key, file
 * name and flags unchanged to RegistryHelper and returns its bool result.
 */
using Microsoft.Win32;

namespace Melbeno.Utils.Extensions.Registry
{
    public static class RegistryKeyExtension
    {
        /// <summary>
        /// By default this exports in standard format and overwrites an existing file;
        /// RestoreRegKeyFromFile defaults to a forced restore.
        /// </summary>
        public static bool BackupRegKeyToFile(
            this RegistryKey key,
            string fileName,
            RegistryExportKeyFormat flags = RegistryExportKeyFormat.RegStandardFormat,
            bool overrideFile = true)
        {
            return RegistryHelper.BackupRegKeyToFile(key, fileName, flags, overrideFile);
        }

        public static bool RestoreRegKeyFromFile(
            this RegistryKey key,
            string fileName,
            RegistryRestoreKeyFormat flags = RegistryRestoreKeyFormat.RegForceRestore)
        {
            return RegistryHelper.RestoreRegKeyFromFile(key, fileName, flags);
        }
    }
}
