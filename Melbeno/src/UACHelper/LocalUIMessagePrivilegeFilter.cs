/*
 * Declares an internal class with no members or behavior.
 */
namespace Melbeno.UACHelper
{
	internal class LocalUIMessagePrivilegeFilter
	{
	}
}
