namespace Melbeno.Utils;

using System;
using System.Collections.Generic;
using System.Text;

using Melbeno.PInvoke;

public class IniFileAccessor
{
    private readonly String iniFileName = string.Empty;

    public IniFileAccessor(string iniFileFullPath)
    {
        iniFileName = iniFileFullPath;
    }

    public static string GetIniString(string strIniFile, string strSection, string strKey, string sDefault = "")
    {
        // Values longer than the 10,000-character buffer come back truncated.
        StringBuilder sStrBuf = new StringBuilder(10000);
        int iResult = Win32.GetPrivateProfileString(strSection, strKey, sDefault, sStrBuf, 10000, strIniFile);
        // Zero means a missing key or an empty value, and both return sDefault.
        if (iResult > 0)
        {
            return sStrBuf.ToString();
        }
        else
            return sDefault;
    }
    public static bool SetIniString(string strIniFile, string strSection, string strKey, string strValue)
    {
        return Win32.WritePrivateProfileString(strSection, strKey, strValue, strIniFile);
    }

    public string GetIniString(string strSection, string strKey)
    {
        return GetIniString(this.iniFileName, strSection, strKey, "");
    }

    public void SetIniString(string strSection, string strKey, string strValue)
    {
        // The success flag from the static overload is discarded.
        SetIniString(this.iniFileName, strSection, strKey, strValue);
    }

    /// <summary>
    /// Reads key names of a section listed in ini file.
    /// </summary>
    /// <param name="section">Section name</param>
    /// <param name="fileName">Ini file name</param>
    /// <returns></returns>
    public static List<string> GetPrivateProfileSection(string section, string fileName)
    {
        // Fixed 20 KB buffer, so a larger section is cut off.
        byte[] buffer = new byte[20 * 1024];
        Win32.GetPrivateProfileSection(section, buffer, 20 * 1024, fileName);

        // Convert the buffer to string and trim 
        // null-chars from the end.
        string[] tmp =
                Encoding.ASCII.GetString(buffer).Trim('\0').Split('\0');
        // Create a list to contains key names
        List<string> keyNames = new List<string>();

        // Split the key name/value pair and add key name to the list.
        foreach (string entry in tmp)
        {
            // An entry without "=" makes Substring throw. A missing or empty section gives an
            // empty list.
            if (!String.IsNullOrEmpty(entry))
                keyNames.Add(entry.Substring(0, entry.IndexOf("=")));
        }
        // Return the list.
        return keyNames;
    }

}
