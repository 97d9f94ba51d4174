/*
 * Declares entry points in the native library CproDLL.dll for device detection, configuration
 * updates and probing. Every import uses the cdecl calling convention and passes strings as ANSI,
 * so the native signatures must match both.
 */
using System.Runtime.InteropServices;
using System;

namespace DecoderSetup.UI
{
    static class CProHelper
    {
        /// <summary>
        /// Each import below names this constant, so the runtime loader looks for this one file
        /// name.
        /// </summary>
        private const string dllName = "CproDLL.dll";

        /// <summary>
        /// Returns a raw unmanaged pointer; reading its contents is left to the caller.
        /// </summary>
        [DllImport(dllName,CallingConvention = CallingConvention.Cdecl,CharSet = CharSet.Ansi)]
        public static extern IntPtr DetectAllDevices();

        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void StartDetection(int maxDevices);

        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void StopDetection();

        /// <summary>
        /// The native result is returned as a plain int and not checked here.
        /// </summary>
        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int UpdateConfiguration(string ip, int port, string user, string psw, string config);


        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void TriggerProbe();
    }
}
