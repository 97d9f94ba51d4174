/*
 * Prepares what SadpWrapper needs before it loads: copies Sadp.dll and libeay32.dll from embedded
 * resources into the application directory, then sets up WinPCap and its NPF service. Uninstall
 * only undoes the WinPCap part, and the two DLLs stay in place.
 */
using System;
using Melbeno.CameraCommon.SadpLibWrapper.Properties;

namespace Melbeno.CameraCommon.SadpLibWrapper;

public class SadpDependenceInstaller : DependenceInstaller
{
    #region 私有成员

    private WinPCapWrapper _winPCapWrapper;
    #endregion

    #region 公开属性及方法

    public override void Install()
    {
        ReleaseDll(Resources.Sadp, AppDomain.CurrentDomain.BaseDirectory + "Sadp.dll");
        ReleaseDll(Resources.libeay32, AppDomain.CurrentDomain.BaseDirectory + "libeay32.dll");

        _winPCapWrapper = new WinPCapWrapper();
        _winPCapWrapper.InstallWinPCap();
    }

    public override void Uninstall()
    {
        _winPCapWrapper?.UninstallWinPCap();
    }
    #endregion
}
