using System;
using System.Reflection;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace DecoderSetup.Tests
{
    /// <summary>
    /// Gives the test AppDomain the program's base directory form (with a trailing separator), since
    /// the code builds paths as BaseDirectory + "Sadp.dll". Under Mono the live setup object is
    /// reachable only through the non-public SetupInformationNoCopy property.
    /// </summary>
    internal static class ProgramEnvironment
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Initialize()
        {
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            if (baseDirectory.EndsWith("/") || baseDirectory.EndsWith("\\"))
            {
                return;
            }
            var property = typeof(AppDomain).GetProperty("SetupInformationNoCopy", BindingFlags.Instance | BindingFlags.NonPublic);
            var setup = (AppDomainSetup)(property?.GetValue(AppDomain.CurrentDomain) ?? AppDomain.CurrentDomain.SetupInformation);
            setup.ApplicationBase = baseDirectory + System.IO.Path.DirectorySeparatorChar;
        }
    }
}
