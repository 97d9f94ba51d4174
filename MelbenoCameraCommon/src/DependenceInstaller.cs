/*
 * Base for classes that place native files an operation needs and later remove them; ReleaseDll
 * writes an embedded byte array to a path only when no file exists there, and logs rather than
 * throws on failure.
 */
using System;
using System.IO;
using Melbeno.Log;

namespace Melbeno.CameraCommon;

public abstract class DependenceInstaller
{
    private static readonly ILogger Logger = LogService.GetLogger();

    #region 公开属性及方法

    public static void ReleaseDll(byte[] byDll, string strPath)
    {
        try
        {
            if (File.Exists(strPath))
                return;
            using (var fsw = new FileStream(strPath, FileMode.Create))
            {
                fsw.Write(byDll, 0, byDll.Length);
                Logger.Info(strPath + @" OK");
            }
        }
        catch (Exception e)
        {
            Logger.Error(e.Message);
        }
    }

    public abstract void Install();

    public abstract void Uninstall();
    #endregion
}
