/*
 * Install hands eleven library resources from Resources to the inherited ReleaseDll, each paired
 * with a same-named .dll path under the application's base directory. Uninstall is empty.
 */
using System;
using DecoderLib.Properties;

namespace DecoderLib;

public class HikNetDependenceInstaller: DependenceInstaller
{
    public override void Install()
    {
        // The target path is built by plain string concatenation, so it relies on BaseDirectory
        // ending with a directory separator. Each call is independent and runs in the listed
        // order.
        ReleaseDll(Resources.HCCore,AppDomain.CurrentDomain.BaseDirectory+"HCCore.dll");
        ReleaseDll(Resources.HCCoreDevCfg,AppDomain.CurrentDomain.BaseDirectory+"HCCoreDevCfg.dll");
        ReleaseDll(Resources.HCDisplay,AppDomain.CurrentDomain.BaseDirectory+"HCDisplay.dll");
        ReleaseDll(Resources.HCGeneralCfgMgr,AppDomain.CurrentDomain.BaseDirectory+"HCGeneralCfgMgr.dll");
        ReleaseDll(Resources.HCNetSDK,AppDomain.CurrentDomain.BaseDirectory+"HCNetSDK.dll");
        ReleaseDll(Resources.HCVoiceTalk,AppDomain.CurrentDomain.BaseDirectory+"HCVoiceTalk.dll");
        ReleaseDll(Resources.HCPlayBack,AppDomain.CurrentDomain.BaseDirectory+"HCPlayBack.dll");
        ReleaseDll(Resources.HCAlarm,AppDomain.CurrentDomain.BaseDirectory+"HCAlarm.dll");
        ReleaseDll(Resources.HCIndustry,AppDomain.CurrentDomain.BaseDirectory+"HCIndustry.dll");
        ReleaseDll(Resources.HCPreview,AppDomain.CurrentDomain.BaseDirectory+"HCPreview.dll");
        ReleaseDll(Resources.libiconv2,AppDomain.CurrentDomain.BaseDirectory+"libiconv2.dll");   
    }

    /// <summary>
    /// The override is empty, so files released by Install stay in place.
    /// </summary>
    public override void Uninstall()
    {
    }

}
