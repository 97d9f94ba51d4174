/*
 * Holds registry locations as constants: subkey paths relative to a hive, which callers choose,
 * plus the value names stored under them. Several paths nest under the client key, so settings
 * such as tree view state, user audit and auto view live as child keys of one client root.
 */
namespace Melbeno.Settings;

public static class AppsRegistryRoot
{
	public const string MelbenoDVR = @"Software\ZENLELIX Tech\Melbeno DVR";

	/// <summary>
	/// Windows registry key names are case-insensitive, so the upper-case root here still matches
	/// the mixed-case roots used by the other paths.
	/// </summary>
	public const string VPOS = @"SOFTWARE\ZENLELIX Tech\Melbeno POS\";

	public const string MelbenoClient = @"Software\ZENLELIX Tech\Melbeno Client";

	public const string MelbenoClientTreeview = @"Software\ZENLELIX Tech\Melbeno Client\Treeview";

	public const string MelbenoClientVolatileDestinations = @"Software\ZENLELIX Tech\Melbeno Client\VolatileDestinations";

	public const string USER_AUDIT_SETTINGS_REG_KEY = @"Software\ZENLELIX Tech\Melbeno Client\UserAudit";

	public const string MelbenoClientInfinias = @"Software\ZENLELIX Tech\Melbeno Client\Infinias";
	/// <summary>
	/// This sits one level below the key on the line above, as does the event levels cache.
	/// </summary>
	public const string MelbenoClientInfiniasLogins = @"Software\ZENLELIX Tech\Melbeno Client\Infinias\Logins";

	public const string MelbenoClientInfiniasEventLevelsCache = @"Software\ZENLELIX Tech\Melbeno Client\Infinias\EventLevelsCache";

	public const string VCMIgnoreVersion = @"Software\ZENLELIX Tech\Melbeno Client\VCMIgnoreVersion";

	public const string MelbenoClientAutoView = @"Software\ZENLELIX Tech\Melbeno Client\AutoView";

	public const string MelbenoMediaServer = @"Software\ZENLELIX Tech\Melbeno Media Server";

	public const string MelbenoWatchdogService = @"Software\ZENLELIX Tech\Melbeno Watchdog Service";
}

/// <summary>
/// SHARED SETTINGS NAMES USED BETWEEN CI-P-O-S AND VIGILCLIENT.
/// </summary>
public static class POSRegistryItems
{
	/// <summary>
	/// These are value names, not key paths, paired as column order and column widths for the live
	/// grid and the search grid.
	/// </summary>
	public const string REG_KEY_POS_LIVE_COLORDER = "POSLiveColOrder";
	public const string REG_KEY_POS_LIVE_COLWIDTHS = "POSLiveColWidths";
	public const string REG_KEY_POS_SEARCH_COLORDER = "POSSearchColOrder";
	public const string REG_KEY_POS_SEARCH_COLWIDTHS = "POSSearchColWidths";
}
