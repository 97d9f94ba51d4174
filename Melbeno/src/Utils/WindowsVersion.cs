/*
 * Reads the running Windows version once, in the static constructor, and exposes it as read-only
 * flags. All flags start false. Only the branch for the reported platform sets its flags, and the
 * 64-bit flag comes from the runtime.
 */
using System;

namespace Melbeno.Utils
{
    public static class WindowsVersion
    {
        /// <summary>
        /// Runs once, before first access to any property, so the flags are fixed for the process
        /// lifetime.
        /// </summary>
        static WindowsVersion()
        {
            InitializeAllProperties();

            OperatingSystem os = Environment.OSVersion;

            switch (os.Platform)
            {
                case PlatformID.Win32Windows:
                    IsWin9x = (os.Version.Major < 5);
                    break;


                // On an NT platform IsWin9x stays false. On a platform matching neither case,
                // every version flag stays false.
                case PlatformID.Win32NT:
                    IsWinXP = (os.Version.Major == 5 && os.Version.Minor == 1);
                    IsWinVista = (os.Version.Major == 6 && os.Version.Minor == 0);
                    IsWinVistaOrNewer = (os.Version.Major >= 6);
                    // Example: 6.1 gives true, 10.0 gives true because Major > 6, and 6.0 gives
                    // false.
                    IsWin7OrNewer = ((os.Version.Major > 6) || ((os.Version.Major >= 6) && (os.Version.Minor >= 1)));
                    break;
            }

            IsWin64bit = Environment.Is64BitOperatingSystem;
        }

        public static bool IsWin9x { get; private set; }
        public static bool IsWinXP { get; private set; }
        public static bool IsWinVista { get; private set; }
        public static bool IsWinVistaOrNewer { get; private set; }
        public static bool IsWin7OrNewer { get; private set; }

        public static bool IsWin64bit { get; private set; }

        private static void InitializeAllProperties()
        {
            IsWin9x = false;
            IsWin64bit = false;
            IsWinVista = false;
            IsWinVistaOrNewer = false;
            IsWinXP = false;
        }
    }
}
