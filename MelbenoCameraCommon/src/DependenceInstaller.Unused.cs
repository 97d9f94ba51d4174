/*
 * Base for classes that put a native dependency on disk. ReleaseDll writes a byte array to a path
 * unless a file already exists there, in which case the existing file is left as it is. Write
 * errors are logged, not thrown.
 */
using Melbeno.Log;

namespace Melbeno.CameraCommon
{
    public abstract class DependenceInstaller
    {
        private static readonly ILogger Logger = LogService.GetLogger();

        public static void ReleaseDll(byte[] byDll, string strPath)
        {
            try
            {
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
            catch (Exception e)
            {
                Logger.Error(e.Message);
            }
        }

        public abstract void Install();

        public abstract void Uninstall();
    }
}
