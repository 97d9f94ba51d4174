/*
 * Writes the embedded library bytes into the base directory under the file name AdminDllWrapper
 * loads; Uninstall does nothing, so the file stays on disk.
 */
using Melbeno.CameraCommon.AdminToolWrapper.Properties;

namespace Melbeno.CameraCommon.AdminToolWrapper
{
    public class AdminToolDependenceInstaller : DependenceInstaller
    {
        public override void Install()
        {
            ReleaseDll(Resources.IPAdminTool, AppDomain.CurrentDomain.BaseDirectory + "IPAdminTool.dll");
        }

        public override void Uninstall()
        {
        }
    }
}
