using System.Reflection;

namespace DecoderSetup.UI
{
    public static class AssemblyInfoHelper
    {
        /// <summary>The program's version, set in the project file.</summary>
        public static string Version => Assembly.GetExecutingAssembly().GetName().Version.ToString();
    }
}
