/*
 * Reads registry values from a chosen hive and view as text or integers, returning a caller-given
 * default whenever reading or conversion fails.
 */
using Microsoft.Win32;

namespace DecoderSetup.UI
{
    class RegistryUtil
    {
        public const string REG_KEY_MELBENO_DVR = @"Software\ZENLELIX Tech\Melbeno DVR";

        public static string ReadStringValue(RegistryHive hive, string key, string valueName, string defaultValue = "", RegistryView view = RegistryView.Default)
        {
            try
            {
                // A missing value yields null and so the default; a missing key raises inside
                // ReadValue and lands in the catch.
                return ReadValue(hive, key, valueName, view)?.ToString() ?? defaultValue;
            }
            catch { }
            return defaultValue;
        }

        public static int ReadIntValue(RegistryHive hive, string key, string valueName, int defaultValue = 0, RegistryView view = RegistryView.Default)
        {
            try
            {
                // Passing the default's text means an absent value parses back to it; a DWORD of 5
                // becomes "5" then 5, while "abc" falls to the default.
                if (int.TryParse(ReadStringValue(hive, key, valueName, defaultValue.ToString(), view), out int value))
                {
                    return value;
                }
            }
            catch { }
            return defaultValue;
        }

        static object ReadValue(RegistryHive hive, string key, string valueName, RegistryView view = RegistryView.Default)
        {
            using (var reg = RegistryKey.OpenBaseKey(hive, view))
            using (var regKey = reg.OpenSubKey(key))
            {
                return regKey.GetValue(valueName);
            }
        }
    }
}
