/*
 * Locates the local DVR executable and reads identifying values from the registry for a diagnostic
 * report. The static constructor resolves the executable path once: it tries a fixed install
 * location first, then a path built from the products root, which a registry value may override.
 * It also captures the file's version at that time. The other properties read the registry on
 * every access and substitute fallback text when a value is missing.
 */
using System;
using System.IO;
using System.Text;
using Melbeno.Core;

namespace Melbeno.ProductsInstallation
{
  public static class LocalMelbenoDvrInstallationInfo
  {
    public static readonly string MelbenoDvrFullPath;
    public static readonly System.Diagnostics.FileVersionInfo MelbenoVersion;

    static LocalMelbenoDvrInstallationInfo()
    {
      MelbenoDvrFullPath = @"C:\Program Files\MELBENO\Server\Service\SVCMelbeno.exe";
      // if SVCMelbeno.exe not exist, check registery for melbeno.exe path 
      if (!System.IO.File.Exists(MelbenoDvrFullPath))
      {
        MelbenoDvrFullPath = MelbenoProductsInstallRootPath.ProductsInstallRootPath() + @"Server\Melbeno.exe";
        // The computed path is passed as the default, so it is kept only when the registry holds
        // no value.
        MelbenoDvrFullPath = CRegistry.ReadRegKeyForWow64(Microsoft.Win32.Registry.LocalMachine, @"Software\ZenleBex\Melbeno DVR", "MelbenoExe", MelbenoDvrFullPath);
      }
      // Captured once: if the file appears or disappears later, IsMelbenoDvrInstalled follows the
      // change but Version does not.
      MelbenoVersion = IsMelbenoDvrInstalled ? System.Diagnostics.FileVersionInfo.GetVersionInfo(MelbenoDvrFullPath) : null;

    }

    public static bool IsMelbenoDvrInstalled
    {
      get
      {
        return File.Exists(MelbenoDvrFullPath);
      }
    }

    public static bool IsLocalDVRReviewStation
    {
      get
      {
        // The comparison with the stored value is ordinal and case-sensitive.
        return CRegistry.ReadRegKey(
            Microsoft.Win32.Registry.LocalMachine,
            @"Software\ZenleBex\Melbeno DVR",
            "HardwareDeviceDriver",
            "") == "REVIEWSTATION";
      }
    }

    public static System.Diagnostics.FileVersionInfo Version
    {
      get
      {
        return MelbenoVersion;
      }
    }

    public static string DvrGuid
    {
      get
      {
        string dvrGuid = CRegistry.ReadRegKey(
            Microsoft.Win32.Registry.LocalMachine,
            @"Software\ZenleBex\Melbeno DVR",
            "DVRGUID",
            null);
        return dvrGuid ?? "Not Found";
      }
    }

    public static string DvrAliasName
    {
      get
      {
        string aliasName = CRegistry.ReadRegKey(
            Microsoft.Win32.Registry.LocalMachine,
            @"Software\ZenleBex\Melbeno DVR\EasyLink",
            "EasyLinkAlias",
            null);
        return aliasName ?? "Not Found";
      }
    }

    public static string InstallationInfoReport()
    {
      var sb = new StringBuilder();
      try
      {
        bool isMelbenoInstalled = IsMelbenoDvrInstalled;
        sb.AppendFormat("Dvr is installed on the machine: {0}\r\n", isMelbenoInstalled);
        if (isMelbenoInstalled)
        {
          // FileVersionInfo.ToString yields a multi-line listing of the file's version fields.
          sb.AppendFormat("Dvr Version: {0}\r\n", Version);
          sb.AppendFormat("Dvr DvrGuid: {0}\r\n", DvrGuid);
          sb.AppendFormat("Dvr DvrAliasName: {0}\r\n", DvrAliasName);

        }
      }
      catch (Exception ex)
      {
        // Any exception is appended to the report text instead of thrown, after whatever lines
        // were already written.
        sb.AppendFormat("Cannot get due to exception: {0}", ex);
      }
      return sb.ToString();
    }

  }
}
