/*
 * Base for installers that install and uninstall a DLL dependency. It also offers a static helper
 * that writes DLL bytes held in memory to a path and logs either success or the failure message.
 */
using System;
using System.IO;
using Melbeno.Log;

namespace DecoderLib
{
    public abstract class DependenceInstaller
    {
        private static readonly ILogger Logger = LogService.GetLogger();

        /// <summary>
        ///     安装DLL
        /// </summary>
        public abstract void Install();

        /// <summary>
        ///     卸载DLL
        /// </summary>
        public abstract void Uninstall();

        public static void ReleaseDll(byte[] byDll, string strPath)
        {
            try
            {
                // An existing file is left as it is, so a different DLL already at that path is
                // not replaced.
                if (File.Exists(strPath))
                {
                    return;
                }

                using (FileStream fs = new FileStream(strPath, FileMode.Create))
                {
                    fs.Write(byDll, 0, byDll.Length);

                    Logger.Info(strPath + " OK");
                }
            }
            catch(Exception e)
            {
                // Any failure, including a null array or an unwritable path, is logged by its
                // message only and not rethrown, so the method returns normally either way.
                Logger.Error(e.Message);
            }
        }
    }
}
