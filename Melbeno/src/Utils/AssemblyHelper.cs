/*
 * Returns an assembly's display title: the AssemblyTitle attribute's text when it is present and
 * not empty, otherwise the file name without extension taken from the assembly's CodeBase. The
 * overload with no parameters uses the executing assembly.
 */
namespace Melbeno.Utils;

using System.Reflection;

public class AssemblyHelper
{
    public static string GetTitle()
    {
        return GetTitle(Assembly.GetExecutingAssembly());
    }
    public static string GetTitle(Assembly assbly)
    {
        object[] attributes = assbly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
        if (attributes.Length != 0)
        {
            AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
            if (titleAttribute.Title != "") return titleAttribute.Title;
        }
        return System.IO.Path.GetFileNameWithoutExtension(assbly.CodeBase);
    }
}
