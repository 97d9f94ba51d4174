/*
 * Finds the installed versions of product executables and libraries on disk and decides whether an
 * update package's version may be applied. VGLCheckVersion gets an installed version from
 * GetInstalledProductVersion, which returns the server version passed in, searches for one file,
 * or gives null. When that yields nothing, it maps the package file name to a file instead. File
 * lookups take ordered candidate folders from GetMelbenoFileAppPaths and a name from
 * GetMelbenoFileName, then read the version resource of the first file that exists. Folder roots
 * come from the registry through MelbenoFolderPathX86 on every call, so nothing is cached between
 * lookups.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Melbeno.Common.Utils;

namespace Melbeno.Utils;

/// <summary>
/// Static helpers with no mutable state; each call reads the registry and file system afresh, so
/// results reflect the machine at the moment of the call.
/// </summary>
public static class MelbenoFileUtil
{

    /// <summary>
    /// Subkey under HKEY_LOCAL_MACHINE from which MelbenoFolderPathX86 reads the DevelopmentAppPath
    /// and AppPath values.
    /// </summary>
    public const string REG_KEY_MELBENO_DVR = @"Software\ZENLELIX Tech\Melbeno DVR";

    /// <summary>
    /// Compares the version in an update package against what is installed and returns a verdict.
    /// serverVersion stands in for every server-side product, so the caller must pass the running
    /// server's version. Installed versions come from GetInstalledProductVersion, with a lookup by
    /// package file name as the fallback.
    /// </summary>
    public static EnumVGLUpdateCheckResult VGLCheckVersion(EnumVGLProductID nProductID, string vglFileName, string vglVersion, Version serverVersion)
    {
        // Always resolves to serverVersion itself, because the server product ID is answered
        // without touching disk; it is null only when serverVersion is.
        var serverAppVer = GetInstalledProductVersion(EnumVGLProductID.eUPDATE_PRODUCT_MELBENO_SERVER, serverVersion);
        var appVer = GetInstalledProductVersion(nProductID, serverVersion);
        // Reached for an unmapped product ID such as eUPDATE_PRODUCT_HEALTH_MONITOR, or for a
        // mapped file absent from every candidate folder; the fallback identifies the file from
        // substrings of the package name.
        if (appVer == null)
        {
            appVer = GetMelbenoFileVersionByVGLFileName(vglFileName);
        }

        Version? vglVer = null;

        var ss = vglVersion.Split('.');
        if (ss.Length >= 3)
        {
            vglVer = new Version(ss[0].ToInt32WithDefault(), ss[1].ToInt32WithDefault(), 0, ss[2].ToInt32WithDefault());
        }
        if (serverAppVer != null && appVer != null && vglVer != null)
        {
            // Once all three versions are known, this product ID is rejected whatever they are.
            if (nProductID == EnumVGLProductID.eUPDATE_PRODUCT_DLL_UPDATE_V6)
            {
                return EnumVGLUpdateCheckResult.eVGLUpdateCheckOdlerVersion;
            }

            // For these IDs appVer is serverVersion as well, so only a package older than the
            // server is rejected; an equal or newer one passes.
            if (nProductID == EnumVGLProductID.eUPDATE_PRODUCT_MELBENO_SERVER ||
                nProductID == EnumVGLProductID.eUPDATE_PRODUCT_DLL_UPDATE)
            {
                if (vglVer.CompareTo(appVer) < 0)
                {
                    return EnumVGLUpdateCheckResult.eVGLUpdateCheckOdlerVersion;
                }
                else
                {
                    return EnumVGLUpdateCheckResult.eVGLUpdateCheckOk;
                }
            }

            if (vglVer.CompareTo(serverAppVer) == 0 && vglVer.CompareTo(appVer) >= 0)
            {
                return EnumVGLUpdateCheckResult.eVGLUpdateCheckOk;
            }
            // This check comes before the app comparison, so a package that differs from the
            // server version gets eVGLUpdateCheckNeedUpdateServer even when it is also older than
            // the installed app.
            if (vglVer.CompareTo(serverAppVer) != 0)
            {
                return EnumVGLUpdateCheckResult.eVGLUpdateCheckNeedUpdateServer;
            }
            if (vglVer.CompareTo(appVer) < 0)
            {
                return EnumVGLUpdateCheckResult.eVGLUpdateCheckOdlerVersion;
            }
        }
        else if (appVer != null && vglVer != null)
        {
            // Reached only when serverAppVer is null, that is, when serverVersion was null. The
            // server match is then skipped and only the installed app bounds the package.
            if (vglVer.CompareTo(appVer) < 0)
            {
                return EnumVGLUpdateCheckResult.eVGLUpdateCheckOdlerVersion;
            }

            return EnumVGLUpdateCheckResult.eVGLUpdateCheckOk;
        }
        else if (appVer == null)
        {
            // Tested before vglVer, so when both the installed version and the package version are
            // missing the result is eVGLUpdateCheckAppNotInstalled.
            return EnumVGLUpdateCheckResult.eVGLUpdateCheckAppNotInstalled;
        }
        else if (vglVer == null)
        {
            // Here the installed version is known, but the package version string had fewer than
            // three parts.
            return EnumVGLUpdateCheckResult.eVGLUpdateCheckVGLFileNoVersionIfo;
        }
        return EnumVGLUpdateCheckResult.eVGLUpdateCheckVGLFileNoVersionIfo;
    }

    /// <summary>
    /// Maps a product ID to its installed version. Server-side IDs return serverVersion unchanged
    /// without reading disk, client-side IDs search for one executable through
    /// GetMelbenoFileVersion, and IDs with no case here, including eUPDATE_PRODUCT_HEALTH_MONITOR,
    /// return null.
    /// </summary>
    public static Version? GetInstalledProductVersion(EnumVGLProductID vglID, Version serverVersion)
    {
        switch (vglID)
        {
            case EnumVGLProductID.eUPDATE_PRODUCT_MELBENO_SERVER:
            case EnumVGLProductID.eUPDATE_PRODUCT_DLL_UPDATE:
            case EnumVGLProductID.eUPDATE_PRODUCT_MELBENO_DLL:
            case EnumVGLProductID.eUPDATE_PRODUCT_SERVER_DOC:
                return serverVersion;
            // The client and its documentation package are both checked against the client
            // executable.
            case EnumVGLProductID.eUPDATE_PRODUCT_MELBENO_CLIENT:
            case EnumVGLProductID.eUPDATE_PRODUCT_CLIENT_DOC:
                {
                    return GetMelbenoFileVersion(EnumMelbenoFile.eMelbenoClientEXE);
                }
            case EnumVGLProductID.eUPDATE_PRODUCT_VFS_SERVER:
                {
                    return GetMelbenoFileVersion(EnumMelbenoFile.eMelbenoVFSServiceEXE);
                }
            case EnumVGLProductID.eUPDATE_PRODUCT_UPDATE_SERVICE:
                {
                    return GetMelbenoFileVersion(EnumMelbenoFile.eMelbenoUpdateEXE);
                }
            case EnumVGLProductID.eUPDATE_PRODUCT_HD_VIEWER:
                {
                    return GetMelbenoFileVersion(EnumMelbenoFile.eMelbenoHDViewerEXE);
                }
            case EnumVGLProductID.eUPDATE_PRODUCT_VPOS:
                {
                    return GetMelbenoFileVersion(EnumMelbenoFile.eVPOSEXE);
                }
            // eUPDATE_PRODUCT_VCM, eUPDATE_PRODUCT_VCM_DOC and eUPDATE_PRODUCT_VCM_CLIENT all
            // resolve to the same VCM.exe lookup.
            case EnumVGLProductID.eUPDATE_PRODUCT_VCM:
                {
                    return GetMelbenoFileVersion(EnumMelbenoFile.eMelbenoVCMClientEXE);
                }
            case EnumVGLProductID.eUPDATE_PRODUCT_VCM_DOC:
                {
                    return GetMelbenoFileVersion(EnumMelbenoFile.eMelbenoVCMClientEXE);
                }
            case EnumVGLProductID.eUPDATE_PRODUCT_VRM:
                {
                    return GetMelbenoFileVersion(EnumMelbenoFile.eMelbenoVRMEXE);
                }
            case EnumVGLProductID.eUPDATE_PRODUCT_GATEKEEPER_VS:
                {
                    return GetMelbenoFileVersion(EnumMelbenoFile.eGatekeeperVSEXE);
                }
            case EnumVGLProductID.eUPDATE_PRODUCT_VCM_CLIENT:
                {
                    return GetMelbenoFileVersion(EnumMelbenoFile.eMelbenoVCMClientEXE);
                }
            case EnumVGLProductID.eUPDATE_PRODUCT_VCM_SERVICE:
                {
                    return GetMelbenoFileVersion(EnumMelbenoFile.eMelbenoVCMServiceEXE);
                }
            case EnumVGLProductID.eUPDATE_PRODUCT_ANALOG_SETTINGS_UTIL:
                {
                    return GetMelbenoFileVersion(EnumMelbenoFile.eMelbenoAnalogSettingsUtilityExe);
                }
            case EnumVGLProductID.eUPDATE_PRODUCT_EASY_SETUP_WIZARD:
                {
                    return GetMelbenoFileVersion(EnumMelbenoFile.eMelbenoEasySetupWizardEXE);
                }
            case EnumVGLProductID.eUPDATE_PRODUCT_REMOTE_UPDATER:
                {
                    return GetMelbenoFileVersion(EnumMelbenoFile.eMelbenoRemoteUpdaterEXE);
                }
            case EnumVGLProductID.eUPDATE_PRODUCT_ANALYTICS_BRIDGE:
                {
                    return GetMelbenoFileVersion(EnumMelbenoFile.eMelbenoAnalyticsBridgeEXE);
                }
        }
        return null;
    }

    public static string GetMelbenoFileVersionString(EnumMelbenoFile eFile)
    {
        var version = GetMelbenoFileVersion(eFile);
        if (version != null)
        {
            // Max(0, …) turns an undefined component, which Version reports as -1, into 0.
            var major = Math.Max(0, version.Major);
            var minor = Math.Max(0, version.Minor);
            var build = Math.Max(0, Math.Max(version.Revision, version.Build));
            return $"{major}.{minor:00}.{build:0000}";
        }
        return "";
    }

    /// <summary>
    /// Tries each candidate folder in order and returns the first file that exists, so list order
    /// in GetMelbenoFileAppPaths sets precedence.
    /// </summary>
    public static Version? GetMelbenoFileVersion(EnumMelbenoFile eFile)
    {
        // A file with no folders gets an empty list, so the loop never runs and the result is
        // null.
        var paths = GetMelbenoFileAppPaths(eFile);
        foreach (var path in paths)
        {
            var version = GetFileVersion(Path.Combine(path, GetMelbenoFileName(eFile)));
            if (version != null)
            {
                // The numeric parts of the version resource, which need no parsing of the
                // FileVersion text.
                return new Version(version.FileMajorPart, version.FileMinorPart, version.FileBuildPart, version.FilePrivatePart);
            }
        }
        return null;
    }


    /// <summary>
    /// Returns candidate folders for a file in search order. Most files have one, the client
    /// executables three, and the VCM client and VRM executables two. Each call rereads the
    /// registry through MelbenoFolderPathX86, and eEndMelbenoFileEnum, which has no case, gets an
    /// empty list.
    /// </summary>
    private static List<string> GetMelbenoFileAppPaths(EnumMelbenoFile eFile)
    {
        var pathList = new List<string>();

        switch (eFile)
        {
            case EnumMelbenoFile.eATLCameraControlDLL:
            case EnumMelbenoFile.eATLIPCameraDLL:
            case EnumMelbenoFile.eATLPOSDLL:
                // The 64-bit library names from GetMelbenoFileName are looked up under the root
                // from MelbenoFolderPathX64.
                pathList.Add(Path.Combine(MelbenoFolderPathX64(), @"Server\ATL"));
                break;

            case EnumMelbenoFile.eCSIIPCameraDLL:
            case EnumMelbenoFile.eMelbenoUpdateEXE:
            case EnumMelbenoFile.eMelbenoVCMServiceEXE:
            case EnumMelbenoFile.eSVCStreamServerEXE:
            case EnumMelbenoFile.eSVCPosMonitorEXE:
                // These files sit directly in the install root. The trailing backslash that
                // MelbenoFolderPathX86 always adds is removed here, while Path.Combine in the
                // other cases accepts it as is.
                pathList.Add(StringUtil.DelTrailingBackslash(MelbenoFolderPathX86()));
                break;

            case EnumMelbenoFile.eMelbenoAudioTalkDLL:
            case EnumMelbenoFile.eMelbenoDaemonDLL:
            case EnumMelbenoFile.eMelbenoDIODLL:
            case EnumMelbenoFile.eMelbenoIPCameraDLL:
                // Looked up in the Windows system folder rather than in an install folder.
                pathList.Add(StringUtil.DelTrailingBackslash(Environment.GetFolderPath(Environment.SpecialFolder.System)));
                break;

            case EnumMelbenoFile.eGatekeeperVSEXE:
                pathList.Add(Path.Combine(MelbenoFolderPathX86(), @"GatekeeperVS"));
                break;

            case EnumMelbenoFile.eVPOSEXE:
                pathList.Add(Path.Combine(MelbenoFolderPathX86(), @"POS Reporter"));
                break;

            case EnumMelbenoFile.eMelbenoClientEXE:
            case EnumMelbenoFile.eDVRLinkEXE:
                // Checked in this order, so a client found under the 64-bit root wins over either
                // 32-bit location. eDVRLinkEXE is searched in the same three folders.
                pathList.Add(Path.Combine(MelbenoFolderPathX64(), @"Client"));
                pathList.Add(Path.Combine(MelbenoFolderPathX86(), @"MELBENO Client"));
                pathList.Add(Path.Combine(MelbenoFolderPathX86(), @"Client"));
                break;

            case EnumMelbenoFile.eMelbenoHDViewerEXE:
                pathList.Add(Path.Combine(MelbenoFolderPathX86(), @"HD Viewer"));
                break;

            case EnumMelbenoFile.eMelbenoVCMClientEXE:
                pathList.Add(Path.Combine(MelbenoFolderPathX86(), @"VCM Client"));
                // The "VCM Client" folder is preferred over "VCM" when both hold VCM.exe.
                pathList.Add(Path.Combine(MelbenoFolderPathX86(), @"VCM"));
                break;

            case EnumMelbenoFile.eMelbenoVFSServiceEXE:
                pathList.Add(Path.Combine(MelbenoFolderPathX86(), @"VFS"));
                break;

            case EnumMelbenoFile.eMelbenoVRMEXE:
                pathList.Add(Path.Combine(MelbenoFolderPathX86(), @"MELBENO VRM"));                            //Update can run check before install
                pathList.Add(Path.Combine(MelbenoFolderPathX86(), @"VRM"));                                   //Old Path
                break;

            case EnumMelbenoFile.eGatekeeperEXE:
                pathList.Add(Path.Combine(MelbenoFolderPathX86(), @"Gatekeeper"));                             //Update can run check before install
                break;

            case EnumMelbenoFile.ePicoLCDExe:
                pathList.Add(Path.Combine(MelbenoFolderPathX86(), @"picoLCD"));                             //Update can run check before install
                break;

            case EnumMelbenoFile.eTSIEXE:
                pathList.Add(Path.Combine(MelbenoFolderPathX86(), @"EasyView"));                             //Update can run check before install
                break;

            case EnumMelbenoFile.eVDMEXE:
            case EnumMelbenoFile.eVDMClientEXE:
            case EnumMelbenoFile.eSVCVDMEXE:
                pathList.Add(Path.Combine(MelbenoFolderPathX86(), @"VDM"));                             //Update can run check before install
                break;

            case EnumMelbenoFile.eSVCSweepLogEXE:
                pathList.Add(Path.Combine(MelbenoFolderPathX86(), @"SWEEPLOG"));
                break;

            case EnumMelbenoFile.eMelbenoAnalyticsBridgeEXE:
                pathList.Add(Path.Combine(MelbenoFolderPathX86(), @"Melbeno Analytics Bridge"));
                break;

            case EnumMelbenoFile.eMelbenoMediaServerEXE:
                pathList.Add(Path.Combine(MelbenoFolderPathX86(), @"Media Server"));
                break;

            case EnumMelbenoFile.eMelbenoInstallWizardEXE:
                pathList.Add(Path.Combine(MelbenoFolderPathX86(), @"Installation Wizard"));                     //Update can run check before install
                break;

            case EnumMelbenoFile.eVSXIPSetupEXE:
                pathList.Add(Path.Combine(MelbenoFolderPathX86(), @"Utility"));
                break;

            case EnumMelbenoFile.eMelbenoANPREXE:
                pathList.Add(Path.Combine(MelbenoFolderPathX86(), @"ANPR"));
                break;

            case EnumMelbenoFile.eSVCRenneviaEXE:
                pathList.Add(Path.Combine(MelbenoFolderPathX86(), @"Rennevia"));
                break;

            case EnumMelbenoFile.eMelbenoWebControlOCX:
                pathList.Add(Path.Combine(MelbenoFolderPathX86(), @"MelbenoWebControl"));
                break;

            case EnumMelbenoFile.eSVCDataManagerEXE:
                pathList.Add(Path.Combine(MelbenoFolderPathX86(), @"Data Manager"));
                break;
            case EnumMelbenoFile.eMelbenoEasySetupWizardEXE:
                // Unlike the other cases, this one checks the disk while building the list. The
                // "Easy Installation Wizard" folder is used if it exists; otherwise "Easy Setup
                // Wizard" is added without a check, so exactly one candidate results.
                var paths = Path.Combine(MelbenoFolderPathX86(), @"Easy Installation Wizard");
                if (!Directory.Exists(paths))
                {
                    paths = Path.Combine(MelbenoFolderPathX86(), @"Easy Setup Wizard");
                }
                pathList.Add(paths);
                break;

            case EnumMelbenoFile.eMelbenoRemoteUpdaterEXE:
                pathList.Add(Path.Combine(MelbenoFolderPathX86(), @"Melbeno Remote Updater"));
                break;

            case EnumMelbenoFile.eMelbenoONVIFServerExE:
                pathList.Add(Path.Combine(MelbenoFolderPathX86(), @"ONVIF Server"));
                break;

            case EnumMelbenoFile.eMelbenoAnalogSettingsUtilityExe:
                pathList.Add(Path.Combine(MelbenoFolderPathX86(), @"Analog Settings Utility"));
                break;

            case EnumMelbenoFile.eMelbenoFacialRecognitionExe:
                pathList.Add(Path.Combine(MelbenoFolderPathX86(), @"Facial Recognition"));
                break;

            case EnumMelbenoFile.eMelbenoAnalogSettingsUtilityV500Exe:
                pathList.Add(Path.Combine(MelbenoFolderPathX86(), @"Analog Settings Utility - V500"));
                break;

            case EnumMelbenoFile.eMelbenoCloudPluginExe:
                // Built from the ProgramFiles folder directly, which gives the same path as
                // MelbenoFolderPathX64 combined with "Cloud Plugin"; the three 64-bit cases below
                // are built the same way.
                pathList.Add(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"MELBENO\Cloud Plugin"));
                break;

            case EnumMelbenoFile.eATLExternalAnalyticsDLL:
                // Shares the analytics bridge folder with eMelbenoAnalyticsBridgeEXE.
                pathList.Add(Path.Combine(MelbenoFolderPathX86(), @"Melbeno Analytics Bridge"));
                break;

            case EnumMelbenoFile.eATLExternalAnalytics64DLL:
                // Same folder as the ATL libraries at the top of the switch.
                pathList.Add(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"MELBENO\Server\ATL"));
                break;

            case EnumMelbenoFile.eMelbenoAnalogCaptureExe:
                pathList.Add(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"MELBENO\Analog Capture Service"));
                break;
            case EnumMelbenoFile.eSVCStreamServer64EXE:
                pathList.Add(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"MELBENO\Server\Stream Server Service"));
                break;
        }

        return pathList;
    }
    /// <summary>
    /// Returns Program Files\MELBENO with no trailing backslash and no registry override.
    /// SpecialFolder.ProgramFiles gives the 32-bit Program Files folder to a 32-bit process on
    /// 64-bit Windows, so the result follows the bitness of the process.
    /// </summary>
    public static string MelbenoFolderPathX64()
    {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"MELBENO");
    }

    /// <summary>
    /// A non-empty DevelopmentAppPath overrides everything. Otherwise AppPath is used, with Program
    /// Files (x86)\Melbeno as the default. The result always ends in a backslash.
    /// </summary>
    public static string MelbenoFolderPathX86()
    {
        // Read on every call with no caching, so a registry change affects the next lookup at
        // once.
        string path = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, REG_KEY_MELBENO_DVR, "DevelopmentAppPath", "");
        if (string.IsNullOrEmpty(path))
        {
            path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Melbeno");
            path = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, REG_KEY_MELBENO_DVR, "AppPath", path);
        }
        return path.AddTrailingBackslash();
    }

    /// <summary>
    /// Returns an empty string for unmapped values, including eEndMelbenoFileEnum. Combined with a
    /// folder, that yields a directory path, which File.Exists rejects.
    /// </summary>
    public static string GetMelbenoFileName(EnumMelbenoFile eFile)
    {
        // Each returned name must match the file on disk in the folders from
        // GetMelbenoFileAppPaths. A new EnumMelbenoFile member needs a case here and one there, or
        // its version lookup returns null.
        switch (eFile)
        {
            case EnumMelbenoFile.eATLCameraControlDLL:
                return "ATLCameraControl64.dll";

            case EnumMelbenoFile.eATLIPCameraDLL:
                return "ATLIPCamera64.dll";

            case EnumMelbenoFile.eATLPOSDLL:
                return "ATLPOS64.dll";

            case EnumMelbenoFile.eCSIIPCameraDLL:
                return "CSIIPCamera.dll";

            case EnumMelbenoFile.eMelbenoAudioTalkDLL:
                return "MelbenoAudioTalk.dll";

            case EnumMelbenoFile.eMelbenoDaemonDLL:
                return "MelbenoDaemon.dll";

            case EnumMelbenoFile.eMelbenoDIODLL:
                return "MelbenoDIO.dll";

            case EnumMelbenoFile.eMelbenoIPCameraDLL:
                return "MelbenoIPCamera.dll";

            case EnumMelbenoFile.eGatekeeperVSEXE:
                return "GatekeeperVS.exe";

            case EnumMelbenoFile.eVPOSEXE:
                return "V-POS.exe";

            case EnumMelbenoFile.eMelbenoClientEXE:
                return "Melbeno Client.exe";

            case EnumMelbenoFile.eMelbenoHDViewerEXE:
                return "MelbenoHDViewer.exe";

            case EnumMelbenoFile.eMelbenoUpdateEXE:
                return "MelbenoUpdate.exe";

            case EnumMelbenoFile.eMelbenoVCMClientEXE:
                return "VCM.exe";

            case EnumMelbenoFile.eMelbenoVCMServiceEXE:
                return "SVCVCM.exe";

            case EnumMelbenoFile.eMelbenoVFSServiceEXE:
                return "SVCFileSystem.exe";

            case EnumMelbenoFile.eMelbenoVRMEXE:
                return "MelbenoVRM.exe";

            case EnumMelbenoFile.eGatekeeperEXE:
                return "Gatekeeper.exe";

            case EnumMelbenoFile.ePicoLCDExe:
                return "picoLCD.exe";

            case EnumMelbenoFile.eTSIEXE:
                return "TSI.exe";

            case EnumMelbenoFile.eVDMEXE:
                return "VDM.exe";

            case EnumMelbenoFile.eVDMClientEXE:
                return "VDMClient.exe";

            case EnumMelbenoFile.eSVCVDMEXE:
                return "SVCVDM.exe";

            case EnumMelbenoFile.eSVCSweepLogEXE:
                return "SVCSweepLog.exe";

            case EnumMelbenoFile.eSVCStreamServerEXE:
                return "SVCStreamServer.exe";

            case EnumMelbenoFile.eSVCStreamServer64EXE:
                return "SVCStreamServer64.exe";

            case EnumMelbenoFile.eMelbenoAnalyticsBridgeEXE:
                return "MelbenoAnalyticsBridge.exe";

            case EnumMelbenoFile.eMelbenoMediaServerEXE:
                return "MediaSrv.exe";

            case EnumMelbenoFile.eMelbenoInstallWizardEXE:
                return "MELBENO Installation Wizard.exe";

            case EnumMelbenoFile.eSVCPosMonitorEXE:
                return "SVCPOSMonitor.exe";

            case EnumMelbenoFile.eVSXIPSetupEXE:
                return "VISIXIPSetup.exe";

            case EnumMelbenoFile.eDVRLinkEXE:
                return "DVRLink.exe";

            case EnumMelbenoFile.eMelbenoANPREXE:
                return "Melbeno ANPR.exe";

            case EnumMelbenoFile.eSVCRenneviaEXE:
                return "SVCRennevia.exe";

            case EnumMelbenoFile.eMelbenoWebControlOCX:
                return "MelbenoWebControl.ocx";

            case EnumMelbenoFile.eSVCDataManagerEXE:
                return "SVCDataManager.exe";
            case EnumMelbenoFile.eMelbenoEasySetupWizardEXE:
                return "MELBENO Easy Setup Wizard.exe";

            case EnumMelbenoFile.eMelbenoRemoteUpdaterEXE:
                return "MELBENO Remote Updater.exe";

            case EnumMelbenoFile.eMelbenoONVIFServerExE:
                return "MELBENO ONVIF Server.exe";

            case EnumMelbenoFile.eMelbenoAnalogSettingsUtilityExe:
                return "MELBENO Analog Settings Utility.exe";

            case EnumMelbenoFile.eMelbenoFacialRecognitionExe:
                return "MELBENO Facial Recognition.exe";

            case EnumMelbenoFile.eMelbenoAnalogSettingsUtilityV500Exe:
                return "MELBENO Analog Settings Utility - V500.exe";

            case EnumMelbenoFile.eMelbenoCloudPluginExe:
                return "MELBENOCloudPlugin.exe";

            case EnumMelbenoFile.eATLExternalAnalyticsDLL:
                return "ATLExternalAnalytics.dll";

            case EnumMelbenoFile.eATLExternalAnalytics64DLL:
                return "ATLExternalAnalytics64.dll";

            case EnumMelbenoFile.eMelbenoAnalogCaptureExe:
                return "SVCCaptureServer.exe";
        }

        return "";
    }


    /// <summary>
    /// Existence is checked first because FileVersionInfo.GetVersionInfo throws
    /// FileNotFoundException for a missing file. File.Exists returns false rather than throwing for
    /// null, empty or inaccessible paths, so all of these come back as null.
    /// </summary>
    private static FileVersionInfo? GetFileVersion(string file)
    {
        if (File.Exists(file) == true)
        {
            return FileVersionInfo.GetVersionInfo(file);
        }
        return null;
    }

    /// <summary>
    /// Resolves an update package name to an installed file version, or null when the name matches
    /// no known pattern or the file is absent.
    /// </summary>
    private static Version? GetMelbenoFileVersionByVGLFileName(string sFullName)
    {
        var eFile = GetMelbenoFileTypeByVGLFileName(sFullName);
        if (eFile != EnumMelbenoFile.eEndMelbenoFileEnum)
        {
            if (eFile == EnumMelbenoFile.eVDMEXE)
            {
                // A VDM package may correspond to any of three executables in the VDM folder; the
                // first one found, in this order, supplies the version.
                return GetMelbenoFileVersion(EnumMelbenoFile.eVDMEXE) ?? GetMelbenoFileVersion(EnumMelbenoFile.eVDMClientEXE) ?? GetMelbenoFileVersion(EnumMelbenoFile.eSVCVDMEXE);
            }
            return GetMelbenoFileVersion(eFile);
        }
        return null;
    }

    /// <summary>
    /// Classifies a package file name by case-insensitive substring tests and takes the first one
    /// that matches, so order matters when one pattern contains another. '+' becomes a space so
    /// that spaced patterns still match: "Melbeno+Client+Update+8.1.370.exe" lowercases to "melbeno
    /// client update 8.1.370.exe" and returns eMelbenoClientEXE. A null name throws
    /// NullReferenceException at ToLower.
    /// </summary>
    private static EnumMelbenoFile GetMelbenoFileTypeByVGLFileName(string sFullName)
    {
        string sCheck = sFullName.ToLower().Replace("+", " ");

        if (sCheck.Contains("vigilserverupdate")) //DLLUpdate must be first
        {
            return EnumMelbenoFile.eMelbenoUpdateEXE;
        }
        else if (sCheck.Contains("vigilclientupdate ")) //"Melbeno Client Update "
        {
            // The trailing space in the pattern keeps "vigilclientupdate(withnet)" from matching
            // here; that form is caught two tests later.
            return EnumMelbenoFile.eMelbenoClientEXE;
        }
        else if (sCheck.Contains("melbeno client update ")) //"Melbeno Client Update " (old for not 8.x)
        {
            return EnumMelbenoFile.eMelbenoClientEXE;
        }
        else if (sCheck.Contains("vigilclientupdate(withnet)")) //"Melbeno Client Update (withNET)-8.0.370.0.EXE"
        {
            return EnumMelbenoFile.eMelbenoClientEXE;
        }
        else if (sCheck.Contains("melbeno client update-dvplayer")) //"Melbeno Client Update-DVPlayer"
        {
            return EnumMelbenoFile.eMelbenoClientEXE;
        }
        else if (sCheck.Contains("vigilvfsupdate")) //"Melbeno-VFS-Update"
        {
            return EnumMelbenoFile.eMelbenoVFSServiceEXE;
        }
        else if (sCheck.Contains("vigilupdateserviceupdate")) //"MelbenoUpdateServiceUpdate"
        {
            return EnumMelbenoFile.eMelbenoUpdateEXE;
        }
        else if (sCheck.Contains("vigilhdviewerupdate")) //"MelbenoHDViewerUpdate"
        {
            return EnumMelbenoFile.eMelbenoHDViewerEXE;
        }
        else if (sCheck.Contains("posreporterupdate")) //"POSReporterUpdate"
        {
            return EnumMelbenoFile.eVPOSEXE;
        }
        else if (sCheck.Contains("vigilvcmupdate")) //"MelbenoVCMUpdate"
        {
            return EnumMelbenoFile.eMelbenoVCMClientEXE;
        }
        else if (sCheck.Contains("vigilvrmupdate")) //"MelbenoVRMUpdate"
        {
            return EnumMelbenoFile.eMelbenoVRMEXE;
        }
        else if (sCheck.Contains("gatekeepervsupdate")) //"GatekeeperVSUpdate"
        {
            return EnumMelbenoFile.eGatekeeperEXE;
        }
        else if (sCheck.Contains("vigilserverdllpatch(v6)")) //"MelbenoServerDLLPatch(v6)" must be first
        {
            // This test and the next both return eMelbenoUpdateEXE, so their order does not change
            // the result.
            return EnumMelbenoFile.eMelbenoUpdateEXE;
        }
        else if (sCheck.Contains("vigilserverdllpatch")) //"MelbenoServerDLLPatch"
        {
            return EnumMelbenoFile.eMelbenoUpdateEXE;
        }
        else if (sCheck.Contains("vigildecoderdllpatch")) //"MelbenoDecoderDLLPatch"
        {
            return EnumMelbenoFile.eMelbenoUpdateEXE;
        }
        else if (sCheck.Contains("vigilclientusersguideupdate")) //"MelbenoClientUsersGuideUpdate"
        {
            return EnumMelbenoFile.eMelbenoClientEXE;
        }
        else if (sCheck.Contains("vigilserverusersguideupdate")) //"MelbenoServerUsersGuideUpdate"
        {
            return EnumMelbenoFile.eMelbenoUpdateEXE;
        }
        else if (sCheck.Contains("vigilvcmusersguideupdate")) //"Melbeno VCM Users Guide Update"
        {
            return EnumMelbenoFile.eMelbenoVCMClientEXE;
        }
        else if (sCheck.Contains("vigilremoteupdaterupdate")) //"MelbenoRemoteUpdaterUpdate"
        {
            return EnumMelbenoFile.eMelbenoRemoteUpdaterEXE;
        }
        else if (sCheck.Contains("vigilanalogsettingsutilityupdate")) //"MelbenoAnalogSettingsUtilityUpdate"
        {
            return EnumMelbenoFile.eMelbenoAnalogSettingsUtilityExe;
        }
        else if (sCheck.Contains("vigilanalyticsbridgeupdate")) //"MelbenoAnalyticsBridgeUpdate"
        {
            return EnumMelbenoFile.eMelbenoAnalyticsBridgeEXE;
        }
        else if (sCheck.Contains("vigileasysetupupdate")) //"MelbenoEasySetupUpdate"
        {
            return EnumMelbenoFile.eMelbenoEasySetupWizardEXE;
        }
        else if (sCheck.Contains("vigilvcmclientupdate")) //"MelbenoVCMClientUpdate"
        {
            return EnumMelbenoFile.eMelbenoVCMClientEXE;
        }
        else if (sCheck.Contains("vigilvcmserverupdate")) //"MelbenoVCMServerUpdate"
        {
            return EnumMelbenoFile.eMelbenoVCMServiceEXE;
        }
        else if (sCheck.Contains("vigilonvifserverupdate")) //"MelbenoONVIFServerUpdate"
        {
            return EnumMelbenoFile.eMelbenoONVIFServerExE;
        }
        else if (sCheck.Contains("vigilvdmupdate")) //"MelbenoVDMUpdate"
        {
            // GetMelbenoFileVersionByVGLFileName gives VDM extra handling and also tries the VDM
            // client and service executables.
            return EnumMelbenoFile.eVDMEXE;
        }
        else if (sCheck.Contains("vigilwebupdate")) //"MelbenoWebUpdate"
        {
            return EnumMelbenoFile.eMelbenoWebControlOCX;
        }

        // eEndMelbenoFileEnum is the "no match" sentinel checked by the caller.
        return EnumMelbenoFile.eEndMelbenoFileEnum;
    }

    /// <summary>
    /// Identifies each known file; every member except eEndMelbenoFileEnum has a name in
    /// GetMelbenoFileName and folders in GetMelbenoFileAppPaths. Members take implicit values
    /// counting up from 0, so a new member added before eEndMelbenoFileEnum keeps the sentinel
    /// last.
    /// </summary>
    public enum EnumMelbenoFile
    {
        eATLCameraControlDLL,
        eATLIPCameraDLL,
        eATLPOSDLL,
        eCSIIPCameraDLL,
        eMelbenoAudioTalkDLL,
        eMelbenoDaemonDLL,
        eMelbenoDIODLL,
        eMelbenoIPCameraDLL,
        eGatekeeperVSEXE,
        eVPOSEXE,
        eMelbenoClientEXE,
        eMelbenoHDViewerEXE,
        eMelbenoUpdateEXE,
        eMelbenoVCMServiceEXE,
        eMelbenoVCMClientEXE,
        eMelbenoVFSServiceEXE,
        eMelbenoVRMEXE,
        eGatekeeperEXE,
        ePicoLCDExe,
        eTSIEXE,
        eVDMEXE,
        eVDMClientEXE,
        eSVCVDMEXE,
        eSVCSweepLogEXE,
        eSVCStreamServerEXE,
        eSVCStreamServer64EXE,
        eMelbenoAnalyticsBridgeEXE,
        eMelbenoMediaServerEXE,
        eMelbenoInstallWizardEXE,
        eSVCPosMonitorEXE,
        eVSXIPSetupEXE,
        eDVRLinkEXE,
        eMelbenoANPREXE,
        eSVCRenneviaEXE,
        eMelbenoWebControlOCX,
        eSVCDataManagerEXE,
        eMelbenoEasySetupWizardEXE,
        eMelbenoRemoteUpdaterEXE,
        eMelbenoONVIFServerExE,
        eMelbenoAnalogSettingsUtilityExe,
        eMelbenoFacialRecognitionExe,
        eMelbenoAnalogSettingsUtilityV500Exe,
        eMelbenoCloudPluginExe,
        eATLExternalAnalyticsDLL,
        eATLExternalAnalytics64DLL,
        eMelbenoAnalogCaptureExe,
        /// <summary>
        /// Has no file name and no folders, so a version lookup on it yields null.
        /// </summary>
        eEndMelbenoFileEnum,
    }

    /// <summary>
    /// Numbering starts at 1, so the default value 0 names no product, and
    /// GetInstalledProductVersion returns null for it.
    /// </summary>
    public enum EnumVGLProductID
    {
        eUPDATE_PRODUCT_MELBENO_SERVER = 1,
        eUPDATE_PRODUCT_MELBENO_CLIENT,
        eUPDATE_PRODUCT_VFS_SERVER,
        eUPDATE_PRODUCT_HEALTH_MONITOR,
        eUPDATE_PRODUCT_UPDATE_SERVICE,
        eUPDATE_PRODUCT_HD_VIEWER,
        eUPDATE_PRODUCT_VPOS,
        eUPDATE_PRODUCT_VCM,
        eUPDATE_PRODUCT_DLL_UPDATE,
        eUPDATE_PRODUCT_VRM,
        eUPDATE_PRODUCT_GATEKEEPER_VS,
        eUPDATE_PRODUCT_MELBENO_DLL,
        eUPDATE_PRODUCT_SERVER_DOC,
        eUPDATE_PRODUCT_CLIENT_DOC,
        eUPDATE_PRODUCT_VCM_DOC,
        eUPDATE_PRODUCT_DLL_UPDATE_V6,
        eUPDATE_PRODUCT_REMOTE_UPDATER,
        eUPDATE_PRODUCT_VCM_CLIENT,
        eUPDATE_PRODUCT_VCM_SERVICE,
        eUPDATE_PRODUCT_ANALOG_SETTINGS_UTIL,
        eUPDATE_PRODUCT_EASY_SETUP_WIZARD,
        eUPDATE_PRODUCT_ANALYTICS_BRIDGE
    }

    /// <summary>
    /// Verdicts returned by VGLCheckVersion; eVGLUpdateCheckOk is 0 and so is the enum's default
    /// value.
    /// </summary>
    public enum EnumVGLUpdateCheckResult
    {
        eVGLUpdateCheckOk,
        eVGLUpdateCheckNeedUpdateServer,
        eVGLUpdateCheckOdlerVersion,
        eVGLUpdateCheckSameVersion,
        eVGLUpdateCheckAppNotInstalled,
        eVGLUpdateCheckVGLFileNoVersionIfo,
        eVGLUpdateCheckNoSUPKey,
    }
}
