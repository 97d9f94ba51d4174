/*
 * Declares registry export and restore options whose values are distinct powers of two.
 */
using System.Runtime.Versioning;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Melbeno.Utils;

public enum RegistryExportKeyFormat
{
	RegStandardFormat = 1,
	RegLatestFormat = 2,
	RegNoCompression = 4
};

public enum RegistryRestoreKeyFormat
{
	RegWholeHiveVolatile = 1,

	RegForceRestore = 8
};
