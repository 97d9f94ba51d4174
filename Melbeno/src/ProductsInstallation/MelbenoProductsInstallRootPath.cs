/*
 * Finds the products root folder from the registry, preferring a development path over the regular
 * application path, and returns it ending in a directory separator.
 */
namespace Melbeno.ProductsInstallation
{
  using System;
  using Melbeno.Core;
  using Microsoft.Win32;
  using System.Windows.Forms;
  using System.IO;

  public class MelbenoProductsInstallRootPath
  {
    public static string ProductsInstallRootPath()
    {
      string productsInstallRootFolder = CRegistry.ReadRegKey(Microsoft.Win32.Registry.LocalMachine, @"Software\ZenleBex\Melbeno DVR", "DevelopmentAppPath", "");
      if (string.IsNullOrEmpty(productsInstallRootFolder))
      {
        // The folder of the running executable is the default used when the application path value
        // is absent.
        productsInstallRootFolder = CRegistry.ReadRegKey(Microsoft.Win32.RegistryHive.LocalMachine, @"Software\ZenleBex\Melbeno DVR", "AppPath",Path.GetDirectoryName(Application.ExecutablePath));
      }
      // The trailing separator lets callers append relative paths directly, as the installation
      // info does with its server subpath.
      if (!productsInstallRootFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
      {
        productsInstallRootFolder = productsInstallRootFolder + Path.DirectorySeparatorChar;
      }
      return productsInstallRootFolder;
    }
  }
}
