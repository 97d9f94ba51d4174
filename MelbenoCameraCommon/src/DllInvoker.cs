/*
 * Loads a native DLL at construction and hands out managed delegates for its exported functions by
 * name. The library handle lives as long as the instance and is freed by the finalizer. When
 * loading failed, Invoke returns null, which SadpWrapper's methods turn into -1.
 */
using System;
using System.Runtime.InteropServices;
using Melbeno.Log;

namespace Melbeno.CameraCommon;

public class DllInvoker
{
    private static readonly ILogger Logger = LogService.GetLogger();

    [DllImport("kernel32.dll")]
    private static extern IntPtr LoadLibrary(string path);

    [DllImport("kernel32.dll")]
    private static extern IntPtr GetProcAddress(IntPtr lib, string funcName);

    [DllImport("kernel32.dll")]
    private static extern bool FreeLibrary(IntPtr lib);

    [DllImport("kernel32.dll")]
    private static extern bool UnmapViewOfFile(IntPtr lib);

    private IntPtr _hLib; // Handle to the dll

    public DllInvoker(string dllPath)
    {
        _hLib = LoadLibrary(dllPath);
        if (_hLib == IntPtr.Zero)
            Logger.Error(@"LoadLibrary failed, path is " + dllPath);
    }

    ~DllInvoker()
    {
        try
        {
            if (FreeLibrary(_hLib))
                _hLib = IntPtr.Zero;
            else
            {
                Logger.Error("FreeLibrary Failed.");
                if (!UnmapViewOfFile(_hLib))
                    Logger.Error("UnmapViewOfFile Failed.");
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ex.Message);
        }
    }

    public Delegate Invoke(string apiName, Type t)
    {
        try
        {
            if (_hLib == IntPtr.Zero) return null;

            var api = GetProcAddress(_hLib, apiName); // Get pointer to the api specified

            // GetProcAddress yields zero for an unknown name; GetDelegateForFunctionPointer throws
            // on that null pointer, and the catch turns it into a null result.
            return Marshal.GetDelegateForFunctionPointer(api, t);
        }
        catch (Exception e)
        {
            Logger.Error(e.Message);
            return null;
        }
    }
}
