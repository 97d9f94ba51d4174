/*
 * Reads, writes, enumerates, deletes and backs up Windows registry keys and values, choosing the
 * 32-bit or 64-bit registry view from the key path. The hive-based overloads open a base key in a
 * view and pass it to the overloads that take a RegistryKey. A tab-separated text format stores
 * one value per line, with the file version on the first line. ExportRegKeysToFile writes the
 * header and then walks the key tree, and ImportRegKeyFromFile reads the lines back through
 * WriteRegKey. Files with a version below 1 go to the extension-based restore instead.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Melbeno.Utils;
using Melbeno.Utils.Extensions.Registry;
using Melbeno.Utils.Extensions.String;

namespace Melbeno.Core
{
    public static class CRegistry
    {
        /// <summary>
        /// Written as the first line of every text export and compared with the first line on
        /// import; a file with any other version of 1 or more is refused.
        /// </summary>
        public const int EXPORT_REG_FILE_VERSION = 1;
        #region Extensions
        /// <summary>
        /// 使用局檔得新方式來匯入登錄檔
        /// </summary>
        /// <param name="regRootKey">RegistryKey</param>
        /// <param name="sKeyPath">Target key path</param>
        /// <param name="sFileName">Backup path where with import file</param>
        /// <param name="nVersion">File version</param>
        /// <returns></returns>
        public static bool ImportRegKeyFromFile(RegistryKey regRootKey, string sKeyPath, string sFileName, int nVersion = EXPORT_REG_FILE_VERSION)
        {
            // The root and path are used only when the file falls back to the older restore; the
            // text format carries its own root and path on every line.
            if (regRootKey == null) { return false; }
            bool bImportState = true;
            try
            {
                using (StreamReader r = new StreamReader(sFileName))
                {
                    string treadLine = r.ReadLine();
                    int readFileVersion = 0;
                    // An unreadable or empty first line parses as 0, so such a file takes the
                    // older restore path below.
                    int.TryParse(treadLine, out readFileVersion);

                    //sample[ = 1 	0 	SOFTWARE\ZENLELIX Tech\MELBENO V500\User Settings\UIStyle.zenlelix 	3D Style 	4 ]
                    if (nVersion == readFileVersion)
                    {
                        while ((treadLine = r.ReadLine()) != null)
                        {
                            // Skips the blank second line that the export writes, and any line of
                            // five characters or fewer.
                            if (treadLine.Length > 5)
                            {
                                // Restores the line breaks that the export escaped, so
                                // multi-string values get their separators back before WriteRegKey
                                // splits them.
                                treadLine = treadLine.Replace("&crlf&", Environment.NewLine);
                                string[] keys = treadLine.Split('\t');
                                // Each line needs the five fields type, root, key path, value name
                                // and value; shorter lines are skipped without failing the import.
                                if (keys.Length < 5) { continue; }

                                int keyType = NoneExceptionConvert.ToInt32WithDefault(keys[0], 0);
                                RegistryValueKind eKeyType = RegistryNetNativeAdapter.ConvertNativeKeyTypeValue2NetType(keyType);

                                int keyRoot = NoneExceptionConvert.ToInt32WithDefault(keys[1], 0);
                                RegistryKey eKeyRoot = RegistryNetNativeAdapter.ConvertNativeResgistryRoot2Net(keyRoot);

                                // Calls the RegistryKey overload, so missing key paths are
                                // created; its result is not checked, and one value that cannot be
                                // written does not fail the whole import.
                                WriteRegKey(eKeyType, eKeyRoot, keys[2], keys[3], keys[4]);
                            }
                            else { continue; }
                        }
                    }
                    //When version < 1, import will use old way, the reg key must exits before.
                    else if (readFileVersion < 1)
                    {
                        bImportState = ImportRegKey(regRootKey, sKeyPath, sFileName);
                    }
                    else
                    {
                        //When version > 1
                        bImportState = false;
                    }
                }
            }
            catch(Exception)
            {
                // A missing file, a read error or an exception from the line handling all end here
                // and give false.
                bImportState = false;
            }
            return bImportState;
        }

        /// <summary>
        /// Builds one export line of five tab-separated fields: native type code, native root code,
        /// key path, value name and value. Line breaks in the value become "&amp;crlf&amp;" so that
        /// each value stays on one line; for example a String value "a" named "n" gives type, root,
        /// path, "n" and "a" joined by tabs.
        /// </summary>
        private static string RegKeyValueToString(RegistryValueKind eKeyType, RegistryKey eKeyRoot, string sKeyPath, string sKey, string sValue)
        {
            sValue = sValue.Replace(Environment.NewLine, "&crlf&");

            //Key Type
            int keyType = RegistryNetNativeAdapter.ConvertNetRegistryValueKind2NativeTypeValue(eKeyType);
            //Key root
            int keyRoot = RegistryNetNativeAdapter.ConvertNetRegistryRoot2Native(eKeyRoot);
            //Reg line need fill with, combine with reg root, reg key value type, reg key value, etc.
            StringBuilder regKeyLine = new StringBuilder();

            regKeyLine.Append(keyType.ToString());
            regKeyLine.Append("\t");
            regKeyLine.Append(keyRoot.ToString());
            regKeyLine.Append("\t");
            regKeyLine.Append(sKeyPath);
            regKeyLine.Append("\t");
            regKeyLine.Append(sKey);
            regKeyLine.Append("\t");
            regKeyLine.Append(sValue);

            return regKeyLine.ToString();
        }

        /// <summary>
        /// Appends one line per value of a single key to the file, without its subkeys; false if
        /// the root is null, the key is missing or any read or write throws.
        /// </summary>
        private static bool ExportRegValuesToFileString(RegistryKey regRootKey, string sKeyPath, string sFileName)
        {
            if (regRootKey == null) return false;
            bool bExportValue = false;
            try
            {
                // The key is reopened from its path here, apart from the handle that
                // ExportRegKeysToString holds.
                using (RegistryKey regKey = regRootKey.OpenSubKey(sKeyPath, false))
                {
                    if (regKey == null) return false;

                    // Opens for append, so the header and lines from other keys already in the
                    // file stay.
                    using (StreamWriter w = new StreamWriter(sFileName, true))
                    {
                        foreach (string name in regKey.GetValueNames())
                        {
                            RegistryValueKind eSubKeyValueKind = regKey.GetValueKind(name);
                            object tvalue = regKey.GetValue(name);
                            string lineOfRegKey = string.Empty;
                            switch (eSubKeyValueKind)
                            {
                                case RegistryValueKind.String:
                                    lineOfRegKey = RegKeyValueToString(eSubKeyValueKind, regRootKey, sKeyPath, name, (string)tvalue);
                                    break;
                                case RegistryValueKind.Binary:
                                    // Each byte becomes two uppercase hex digits, for example
                                    // bytes 0x0A, 0xFF give "0AFF", which WriteRegKey reads back
                                    // two characters at a time.
                                    byte[] eValueBinaryData = (byte[])tvalue;

                                    StringBuilder sBinData = new StringBuilder();

                                    for (int i = 0; i < eValueBinaryData.Length; i++)
                                    {
                                        sBinData.Append(String.Format("{0:X2}", eValueBinaryData[i]));
                                    }
                                    lineOfRegKey = RegKeyValueToString(eSubKeyValueKind, regRootKey, sKeyPath, name, sBinData.ToString());
                                    break;
                                case RegistryValueKind.DWord:
                                    // Reverses the little-endian bytes to big-endian, writes them
                                    // as hex and parses that hex back, which gives the same
                                    // number; for example 0x01020304 gives bytes 04 03 02 01,
                                    // reversed to "01020304", parsed to 16909060. The value is
                                    // written in decimal, which WriteRegKey's DWord case reads
                                    // first.
                                    int eValueDWData = Convert.ToInt32(tvalue);

                                    byte[] eDWordBytes = BitConverter.GetBytes(eValueDWData);
                                    Array.Reverse(eDWordBytes);

                                    string sDWordHex = String.Empty;

                                    foreach (byte b in eDWordBytes)
                                    {
                                        sDWordHex += b.ToString("X2");
                                    }

                                    int nNormalData = Int32.Parse(sDWordHex, System.Globalization.NumberStyles.HexNumber);
                                    lineOfRegKey = RegKeyValueToString(eSubKeyValueKind, regRootKey, sKeyPath, name, nNormalData.ToString());
                                    break;
                                case RegistryValueKind.MultiString:
                                    // One string a line; the escaping turns the newlines into
                                    // "&crlf&".
                                    lineOfRegKey = RegKeyValueToString(eSubKeyValueKind, regRootKey, sKeyPath, name, string.Join(Environment.NewLine, (string[])tvalue));
                                    break;
                                default:
                                    // Any other kind, such as ExpandString or QWord, is written
                                    // through ToString.
                                    lineOfRegKey = RegKeyValueToString(eSubKeyValueKind, regRootKey, sKeyPath, name, tvalue.ToString());
                                    break;
                            }
                            w.WriteLine(lineOfRegKey);
                        }
                    }
                    bExportValue = true;
                }
            }
            catch (Exception)
            {
                bExportValue = false;
            }
            return bExportValue;
        }

        /// <summary>
        /// Exports a key and its whole subtree depth-first: the key's own values come first, then
        /// each subkey is recursed with its path extended by a backslash. Every key reopens the
        /// file for append, and the results of the nested calls are not used, so true means only
        /// that this key could be opened.
        /// </summary>
        private static bool ExportRegKeysToString(RegistryKey regRootKey, string sKeyPath, string sFileName)
        {
            if (regRootKey == null) return false;
            bool bExportKey = false;
            try
            {
                using (RegistryKey regKey = regRootKey.OpenSubKey(sKeyPath, RegistryKeyPermissionCheck.ReadSubTree))
                {
                    if (regKey == null) return false;

                    ExportRegValuesToFileString(regRootKey, sKeyPath, sFileName);

                    foreach (string name in regKey.GetSubKeyNames())
                    {
                        string subKeyPath = sKeyPath + "\\" + name;
                        // The recursive call writes the subkey's own values.
                        ExportRegKeysToString(regRootKey, subKeyPath, sFileName);
                    }
                    bExportKey = true;
                }
            }
            catch (Exception)
            {
                bExportKey = false;
            }
            return bExportKey;
        }

        /// <summary>
        /// 用自己的寫法來寫登錄檔
        /// </summary>
        /// <param name="regRootKey">RegistryKey</param>
        /// <param name="sKeyPath">Target key path</param>
        /// <param name="sFileName">Backup path</param>
        /// <param name="sVersion">File version</param>
        /// <returns></returns>
        public static bool ExportRegKeysToFile(RegistryKey regRootKey, string sKeyPath, string sFileName, string sVersion)
        {
            // The header is written with overwrite, which empties any earlier file, then the tree
            // export appends to it.
            if (regRootKey == null) return false;
            string sExportValue = string.Empty;
            try
            {
                using (StreamWriter w = new StreamWriter(sFileName, false))
                {
                    w.WriteLine(sVersion);
                    // The empty line after the version is skipped by the importer's length check.
                    w.WriteLine();
                }
                // Its bool result is ignored, so this method returns true whenever the header was
                // written and nothing threw.
                ExportRegKeysToString(regRootKey, sKeyPath, sFileName);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 用自己的寫法來寫登錄檔
        /// </summary>
        /// <param name="eKeyRoot">RegistryKey</param>
        /// <param name="sKeyPath">Target key path</param>
        /// <param name="sFileName">Backup path</param>
        /// <returns></returns>
        public static bool ExportRegKeysToFile(RegistryKey eKeyRoot, string sKeyPath, string sFileName)
        {
            // Uses the current format version, which ImportRegKeyFromFile expects by default.
            return ExportRegKeysToFile(eKeyRoot, sKeyPath, sFileName, EXPORT_REG_FILE_VERSION.ToString());
        }

        /// <summary>
        /// 使用.NET的方式來匯出登錄檔，done!
        /// </summary>
        /// <param name="regRootKey">RegistryKey</param>
        /// <param name="sKeyPath">Target key path</param>
        /// <param name="sFileName">Backup path</param>
        /// <returns></returns>
        public static bool ExportRegKey(RegistryKey regRootKey, string sKeyPath, string sFileName)
        {
            if (regRootKey == null) return false;
            bool bExportKey = true;

            try
            {
                // The key is opened writable here, so a key that is readable but not writable ends
                // in the catch and gives false.
                using (RegistryKey regKey = regRootKey.OpenSubKey(sKeyPath, true))
                {
                    if (regKey == null) return false;

                    bExportKey = regKey.BackupRegKeyToFile(sFileName, RegistryExportKeyFormat.RegStandardFormat, true);
                }
            }
            catch (Exception)
            {
                bExportKey = false;
            }

            return bExportKey;
        }

        /// <summary>
        /// 使用.NET的局檔方式來寫入登錄檔，done!
        /// </summary>
        /// <param name="regRootKey">RegistryKey</param>
        /// <param name="sKeyPath">Target key path</param>
        /// <param name="sFileName">Backup path in where the import file</param>
        /// <returns></returns>
        public static bool ImportRegKey(RegistryKey regRootKey, string sKeyPath, string sFileName)
        {
            if (regRootKey == null) return false;
            bool bImportKey = true;
            try
            {
                // Needs the key to exist already and to be writable; a missing key gives false
                // without restoring.
                using (RegistryKey regKey = regRootKey.OpenSubKey(sKeyPath, true))
                {
                    if (regKey == null) return false;
                    bImportKey = regKey.RestoreRegKeyFromFile(sFileName, RegistryRestoreKeyFormat.RegForceRestore);
                }
            }
            catch (Exception)
            {
                bImportKey = false;
            }

            return bImportKey;
        }
        #endregion // Extensions

        #region Registry
        /// <summary>
        /// Read the RegkeyValue from reg key and paltform. for Wow64
        /// </summary>
        /// <param name="hive"></param>
        /// <param name="sKeyPath"></param>
        /// <param name="sSubKey"></param>
        /// <param name="sNoKeyFoundValue"></param>
        /// <returns></returns>
        public static string ReadRegKey64(RegistryHive hive, string sKeyPath, string sSubKey, string sNoKeyFoundValue = "")
        {
            // Always uses the 64-bit registry view, whatever path is given.
            using (var parentKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64))
            {
                return ReadRegKey(parentKey, sKeyPath, sSubKey, sNoKeyFoundValue);
            }
        }

        public static string ReadRegKey(RegistryHive hive, string sKeyPath, string sSubKey, string sNoKeyFoundValue = "")
        {
            // The view comes from GetDefaultRegistryView, so some paths are read from a fixed view
            // and all others from the process's default view.
            using (RegistryKey parentKey = RegistryKey.OpenBaseKey(hive, GetDefaultRegistryView(sKeyPath)))
            {
                return ReadRegKey(parentKey, sKeyPath, sSubKey, sNoKeyFoundValue);
            }
        }

        public static string[] GetSubKeyNames(RegistryHive hive, string sKeyPath)
        {
            // A missing path is not checked before the subkey names are read.
            using (RegistryKey parentKey = RegistryKey.OpenBaseKey(hive, GetDefaultRegistryView(sKeyPath)))
            {
                using (RegistryKey key = parentKey.OpenSubKey(sKeyPath))
                {
                    return key.GetSubKeyNames();
                }
            }
        }

        //get reg key value from hive and it's key path
        public static string ReadRegKey(RegistryKey regRootKey, string sKeyPath, string sSubKey, string sNoKeyFoundValue = "")
        {
            // The fallback value is returned for a null root, a missing key or a value that
            // GetSubKeyValue cannot turn into text.
            string sValue = sNoKeyFoundValue;
            if (regRootKey == null) return sValue;
            using (RegistryKey rkSubKey = regRootKey.OpenSubKey(sKeyPath))
            {
                if (rkSubKey != null)
                {
                    sValue = GetSubKeyValue(rkSubKey, sSubKey, sNoKeyFoundValue);
                }
            }
            return sValue;
        }

        /// <summary>
        /// 
        /// FOR COMPATIBLE ONLY!!!
        /// 
        /// </summary>
        /// <param name="regRootKey"></param>
        /// <param name="hiveRootWoW64"></param>
        /// <returns></returns>
        private static bool GetWow64RegistryRootKey(RegistryKey regRootKey, out RegistryHive hiveRootWoW64)
        {
            // Maps one of the five predefined root keys to its hive so that it can be reopened in
            // another view. Any other key, such as a subkey, gives false and leaves the out value
            // as CurrentUser, which callers must not use.
            hiveRootWoW64 = RegistryHive.CurrentUser;
            bool bGetKeyState = false;
            if (regRootKey == null) return bGetKeyState;

            Dictionary<RegistryKey, RegistryHive> keysDic = new Dictionary<RegistryKey, RegistryHive>()
            {
                {Registry.ClassesRoot,RegistryHive.ClassesRoot},
                {Registry.CurrentConfig,RegistryHive.CurrentConfig},
                {Registry.CurrentUser,RegistryHive.CurrentUser},
                {Registry.LocalMachine,RegistryHive.LocalMachine},
                {Registry.PerformanceData,RegistryHive.PerformanceData},
            };

            if (keysDic.ContainsKey(regRootKey))
            {
                hiveRootWoW64 = keysDic[regRootKey];
                bGetKeyState = true;
            }
            return bGetKeyState;
        }

        public static string ReadRegKeyForWow64(RegistryKey regRootKey, string sKeyPath, string sSubKey, string sNoKeyFoundValue = "")
        {
            string sValue = sNoKeyFoundValue;

            //if not contains this RegRootKey, return False and return Empty.
            if (!GetWow64RegistryRootKey(regRootKey, out RegistryHive hiveRootWoW64)) return sValue;
            // Reads the same path from the 64-bit view of the root's hive, whatever the process's
            // bitness.
            using (RegistryKey keyParent = RegistryKey.OpenBaseKey(hiveRootWoW64, RegistryView.Registry64))
            {
                using (RegistryKey rkSubKey = keyParent.OpenSubKey(sKeyPath))
                {
                    if (rkSubKey != null)
                    {
                        sValue = GetSubKeyValue(rkSubKey, sSubKey, sNoKeyFoundValue);
                    }
                }
            }
            return sValue;
        }
        #endregion Registry

        #region Keys
        //check if key path exist
        public static bool RegKeyExists(RegistryHive hive, string sKeyPath)
        {
            // The existence check is made in the view that GetDefaultRegistryView chooses for the
            // path, so the result can differ between the 32-bit and 64-bit views.
            using (RegistryKey parentKey = RegistryKey.OpenBaseKey(hive, GetDefaultRegistryView(sKeyPath)))
            {
                return RegKeyExists(parentKey, sKeyPath);
            }
        }

        //check if key path exist
        public static bool RegKeyExists(RegistryKey regRootKey, string sKeyPath)
        {
            bool isExisted = false;
            if (regRootKey == null) return false;
            // Opened read-only; the key counts as existing when it can be opened at all.
            using (RegistryKey key = regRootKey.OpenSubKey(sKeyPath))
            {
                isExisted = (key != null) ? true : false;
            }
            return isExisted;
        }

        //write reg key value to hive and it's key path
        public static bool WriteRegKey(RegistryValueKind eKeyType, RegistryHive hive, string sKeyPath,
                                    string sSubKey, string sSubKeyValue)
        {
            // Writes go to the view chosen for the path, the same view that ReadRegKey with a hive
            // reads from.
            using (RegistryKey parentKey = RegistryKey.OpenBaseKey(hive, GetDefaultRegistryView(sKeyPath)))
            {
                return WriteRegKey(eKeyType, parentKey, sKeyPath, sSubKey, sSubKeyValue);
            }
        }

        //write reg key value to hive and it's key path
        public static bool WriteRegKey(RegistryValueKind eKeyType, RegistryKey regRootKey, string sKeyPath,
                                    string sSubKey, string sSubKeyValue)
        {
            // Only SetValue and value conversion run inside the try; an exception from
            // CreateSubKey, or a null root, reaches the caller instead of giving false.
            bool isSubKeySeted = false;

            //Create SubKey will auto check and create key path if not exits.
            using (RegistryKey key = regRootKey.CreateSubKey(sKeyPath))
            {
                if (key != null)
                {
                    try
                    {
                        //通常用來表示Yes / NO ， True / False的值，也有數字，但一般不特別指出其值為多少
                        switch (eKeyType)
                        {
                            case RegistryValueKind.DWord:
                                {
                                    //check if has blank/space, find integer first, then try if hex value.
                                    if (Int32.TryParse(sSubKeyValue, out int result))
                                    {
                                        key.SetValue(sSubKey, result, RegistryValueKind.DWord);
                                    }
                                    else
                                    {
                                        key.SetValue(sSubKey, NoneExceptionConvert.HexToInt32WithDefault(sSubKeyValue, 0), RegistryValueKind.DWord);
                                    }
                                }
                                break;
                            //通常用來存放用二進位的方式存放文字，
                            //其資料值最前面會有hex的值來表示他的類型及切換時所使用的編碼
                            case RegistryValueKind.Binary:
                                {
                                    // The export writes each byte as two hex digits.
                                    byte[] _binaryData = new byte[sSubKeyValue.Length / 2];
                                    for (int i = 0; i < _binaryData.Length; i++)
                                    {
                                        _binaryData[i] = Convert.ToByte(sSubKeyValue.Substring(i * 2, 2), 16);
                                    }
                                    key.SetValue(sSubKey, _binaryData, RegistryValueKind.Binary);
                                }
                                break;
                            case RegistryValueKind.MultiString:
                                {
                                    // Splits on line breaks, which matches how the export joins
                                    // the strings and how the importer restores them from
                                    // "&crlf&".
                                    key.SetValue(sSubKey, sSubKeyValue.Split(new[] { Environment.NewLine }, StringSplitOptions.None), RegistryValueKind.MultiString);
                                }
                                break;
                            //通常用來表示文字資料，或包括系統參數%SystemRoot%的可變動字串資料
                            case RegistryValueKind.String:
                                key.SetValue(sSubKey, sSubKeyValue == null ? "" : sSubKeyValue, RegistryValueKind.String);
                                break;
                            default:
                                // Other kinds, such as ExpandString, are written as text with the
                                // given kind; null becomes an empty string.
                                if (sSubKeyValue == null)
                                {
                                    sSubKeyValue = string.Empty;
                                }
                                key.SetValue(sSubKey, sSubKeyValue, eKeyType);
                                break;
                        }
                        isSubKeySeted = true;
                    }
                    catch (Exception)
                    {
                        isSubKeySeted = false;
                    }
                }
            }
            return isSubKeySeted;
        }

        // get next reg key name from key path
        public static string GetNextRegKey(RegistryKey regRootKey, string sKeyPath, ref int nIndex)
        {
            string sSubKeyName = string.Empty;
            using (RegistryKey key = regRootKey.OpenSubKey(sKeyPath, false)) // read only
            {
                if (key != null)
                {
                    string[] sKeys = key.GetSubKeyNames();
                    nIndex += 1;
                    if (nIndex < sKeys.Length)
                    {
                        sSubKeyName = sKeys[nIndex];
                    }
                }
            }
            return sSubKeyName;
        }

        // enumerate all reg keys separated by comma
        public static string EnumerateRegKeys(RegistryKey regRootKey, string sKeyPath, string sKeyDelim = ",")
        {
            string sResult = string.Empty;
            using (RegistryKey key = regRootKey.OpenSubKey(sKeyPath)) // read only
            {
                if (key != null)
                {
                    string[] sKeys = key.GetSubKeyNames();
                    // No subkeys, or a missing key, gives an empty string.
                    sResult = string.Join(sKeyDelim, sKeys);
                }
            }
            return sResult;
        }

        // enumerate all reg key values separated by * and , also support delimited by charactor
        public static string EnumerateRegKeyValues(RegistryKey regRootKey, string sKeyPath, string sKeyDelim = "*", string sValDelim = ",")
        {
            string sResult = string.Empty;
            using (RegistryKey regKey = regRootKey.OpenSubKey(sKeyPath)) // read only
            {
                if (regKey != null)
                {
                    string[] sKeys = regKey.GetSubKeyNames();
                    // For each subkey name it reads the parent key's value with the same name, not
                    // a value inside the subkey; for example subkeys A and B with parent values
                    // "1" and "2" give "A*1,B*2".
                    string[] sValues = sKeys.Select(name => regKey.GetValue(name).ToString()).ToArray();
                    string[] sReults = new string[sKeys.Length];
                    for (int i = 0; i < sKeys.Length; i++)
                    {
                        sReults[i] = sKeys[i] + sKeyDelim + sValues[i];
                    }
                    sResult = string.Join(sValDelim, sReults);
                }
            }
            return sResult;
        }

        [Obsolete("There is easy way in Microsoft.RegistryKey.GetSubKeyNames, and then GetValue than this function, here we keep it ONLY for legacy code.")]
        public static string EnumerateRegKeyValuesForWow64(RegistryKey regRootKey, string sKeyPath, string sKeyDelim = "*", string sValDelim = ",")
        {
            string sResult = string.Empty;
            //if not contains this RegRootKey, return False and return Empty.
            if (!GetWow64RegistryRootKey(regRootKey, out RegistryHive hiveRootWoW64)) return sResult;
            using (RegistryKey keyParent = RegistryKey.OpenBaseKey(hiveRootWoW64, RegistryView.Registry64))
            {
                if (keyParent != null)
                {
                    using (RegistryKey subKey = keyParent.OpenSubKey(sKeyPath))
                    {
                        if (subKey != null)
                        {
                            string[] sKeys = subKey.GetSubKeyNames();
                            string[] sValues = sKeys.Select(name => subKey.GetValue(name).ToString()).ToArray();
                            string[] sReults = new string[sKeys.Length];
                            for (int i = 0; i < sKeys.Length; i++)
                            {
                                sReults[i] = sKeys[i] + sKeyDelim + sValues[i];
                            }
                            sResult = string.Join(sValDelim, sReults);
                        }
                    }
                }
            }
            return sResult;
        }
        #endregion Keys

        #region Delete keys
        //delete all reg key values, but the sub keys, done!
        public static bool ClearRegKey(RegistryKey regRootKey, string sKeyPath, string sSubKey)
        {
            bool isCleared = false;
            // Opens the key formed from path and name, and deletes its values only; its subkeys
            // and their values remain. The key has to exist, or the result is false.
            using (RegistryKey key = regRootKey.OpenSubKey(sKeyPath + "\\" + sSubKey, true))
            {
                if (key != null)
                {
                    string[] sKeys = key.GetValueNames();
                    foreach (string sKey in sKeys)
                    {
                        // The false argument stops DeleteValue throwing for a value that is
                        // already gone.
                        key.DeleteValue(sKey, false); //bClear is false
                    }
                    isCleared = true;
                }
            }
            return isCleared;
        }

        // delete reg key and all its sub keys
        public static bool DeleteRegKey(RegistryKey regRootKey, string sKeyPath, string sSubKey)
        {
            bool isDeleted = false;
            using (RegistryKey regKey = regRootKey.OpenSubKey(sKeyPath, true))
            {
                if (regKey != null)
                {
                    // A missing subkey does not throw, so true means that the parent key opened,
                    // not that anything was deleted.
                    regKey.DeleteSubKeyTree(sSubKey, false);
                    isDeleted = true;
                }
            }
            return isDeleted;
        }

        // delete reg key value only, sub key path not required only main key path
        public static bool DeleteRegKeyValue(RegistryKey regRootKey, string sKeyPath, string sSubKey = "")
        {
            bool isDeleted = false;
            using (RegistryKey regKey = regRootKey.OpenSubKey(sKeyPath, true))
            {
                if (regKey != null)
                {
                    // With no value name given, the path text itself is used as the value name
                    // inside that key.
                    sSubKey = (sSubKey == string.Empty) ? sKeyPath : sSubKey;
                    regKey.DeleteValue(sSubKey, false); //bClear is false
                    isDeleted = true;
                }
            }
            return isDeleted;
        }
        #endregion Delete keys

        #region Helper functions
        //get reg key value from hive and it's key path
        private static string GetSubKeyValue(RegistryKey regKey, string sSubKey, string sNoKeyFoundValue = "")
        {
            string sValue = sNoKeyFoundValue;

            // A missing value gives the fallback text without reading its kind.
            object tvalue = regKey.GetValue(sSubKey);
            if (tvalue == null) return sValue;

            switch (regKey.GetValueKind(sSubKey))
            {
                case RegistryValueKind.String:
                case RegistryValueKind.ExpandString:
                    // GetValue with no options returns ExpandString values with their environment
                    // variables already expanded.
                    sValue = (string)tvalue;
                    break;
                case RegistryValueKind.MultiString:
                    // Multi-string values are not converted and give the fallback text.
                    break;
                case RegistryValueKind.Binary:
                    byte[] value = (byte[])tvalue;
                    // Reads the bytes as text in Encoding.Default, then decodes them through
                    // Unicode.
                    sValue = Encoding.Unicode.GetString(Encoding.Convert(Encoding.Default, Encoding.Unicode, value));
                    break;
                case RegistryValueKind.DWord:
                    sValue = tvalue.ToString();
                    break;
            }
            return sValue;
        }

        /// <summary>
        /// Chooses the registry view from the key path. The path is uppercased and given a trailing
        /// backslash, so a prefix check matches the key itself as well as anything below it; for
        /// example "...\\V500" becomes "...\\V500\\". The first two prefixes always use the 64-bit
        /// view, the next three follow the service check below, and all other paths, including an
        /// empty one, use the process's default view.
        /// </summary>
        private static RegistryView GetDefaultRegistryView(string key)
        {
            key = key.ToUpper();

            if(key.Length > 0 && !key.EndsWith("\\"))
            {
                key += "\\";
            }

            if ((key.Contains(@"SOFTWARE\ZENLELIX TECH\MELBENO V250\") 
                || key.Contains(@"SOFTWARE\ZENLELIX TECH\MELBENO V500\")))
            {
                return RegistryView.Registry64;
            }
            else if (key.Contains(@"SOFTWARE\ZENLELIX TECH\MELBENO DVR\")
                  || key.Contains(@"SOFTWARE\ZENLELIX TECH\EXTERNALANALYTICS\")
                  || key.Contains(@"SOFTWARE\ZENLELIX TECH\TIME ZONES\"))
            {
                return IsMelbenoServer64Bit ? RegistryView.Registry64 : RegistryView.Registry32;
            }
            else
            {
                return RegistryView.Default;
            }
        }

        /// <summary>
        /// True only when the service's Start value, read from the 64-bit view, is not 4, the value
        /// Windows uses for a disabled service. A missing service key or a Start value that is not
        /// an int ends in the catch and gives false.
        /// </summary>
        static bool IsMelbenoServer64Bit
        {
            get
            {
                try
                {
                    using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                    using (RegistryKey sk = hklm.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\MELBENO Server Service"))
                        return (int)sk.GetValue("Start") != 4;
                }
                catch
                {
                }
                return false;
            }
        }
        #endregion Helper functions
    }
}
