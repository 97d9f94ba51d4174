/*
 * Resolves the per-user local application data folder, the machine-wide common application data
 * folder and the user's Documents folder. Each is requested from Environment.GetFolderPath with
 * the Create option, so a missing folder is created. The two Program methods append a subpath
 * given by the caller to a data root and create that directory when needed, so the path they
 * return points to an existing directory.
 */
namespace Melbeno.Utils;

using Microsoft.Win32;
using System;
using System.IO;


public static class SpecialFolderHelper
{
    /// <summary>
    /// 获取用户"本地配置文件夹"路径
    /// 结果为类似 c:\users\***\AppData\Local
    /// </summary>
    /// <returns></returns>
    public static string GetLocalAppDataRootPath()
    {
        return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
    }

    public static string GetCommonAppDataRootPath()
    {
        // use CommonApplicationData folder to share data
        return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData, Environment.SpecialFolderOption.Create);
    }

    /// <summary>
    /// 获取当前用户Local下指定子目录的路径，如:输入"MyAPP" 结果为类似 c:\users\***\AppData\Local\MyAPP
    /// </summary>
    /// <param name="sDataPath"></param>
    /// <returns></returns>
    public static string GetProgramLocalAppDataPath(string sDataPath)
    {
        // %USERPROFILE%\LocalSettings\Application Data
        // %USERPROFILE%\AppData\Local
        string sPath = Path.Combine(GetLocalAppDataRootPath(), sDataPath);
        // Path.Combine returns sDataPath unchanged when it is rooted, so an absolute argument
        // bypasses the root. CreateDirectory also builds any missing intermediate folders, such as
        // both levels of "A\B".
        if (!Directory.Exists(sPath)) Directory.CreateDirectory(sPath);
        return sPath;
    }

    public static string GetProgramCommonAppDataPath(string sDataPath)
    {
        string sPath = Path.Combine(GetCommonAppDataRootPath(), sDataPath);
        // Same steps as the local version, but under the machine-wide common data root, which all
        // users share.
        if (!Directory.Exists(sPath)) Directory.CreateDirectory(sPath);
        return sPath;
    }

    public static string GetUserDocumentPath()
    {
        return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create);
    }
}
