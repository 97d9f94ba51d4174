/*
 * Loads a native library once by path and turns its exports into delegates on request. The library
 * handle is freed only when the object is finalized.
 */
using System;
using System.Runtime.InteropServices;

namespace DecoderLib
{
    internal class DllInvoke
    {
        [DllImport("kernel32.dll")]
        private static extern IntPtr LoadLibrary(string path);
        [DllImport("kernel32.dll")]
        private static extern IntPtr GetProcAddress(IntPtr lib, String funcName);
        [DllImport("kernel32.dll")]
        private static extern bool FreeLibrary(IntPtr lib);
        private readonly IntPtr _hLib;
        public DllInvoke(string dllPath)
        {
            _hLib = LoadLibrary(dllPath);
        }
        ~DllInvoke()
        {
            FreeLibrary(_hLib);
        }
        public Delegate Invoke(string apiName, Type t)
        {
            if (_hLib == IntPtr.Zero)
            {
                // A null return means only that the library failed to load. The export lookup
                // result is converted as it is.
                return null;
            }
            var api = GetProcAddress(_hLib, apiName);
            return Marshal.GetDelegateForFunctionPointer(api, t);
        }
    }
}
