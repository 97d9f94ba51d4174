/*
 * Loads a native library by path once, hands out delegates for its exports by name and releases
 * the library in the finalizer. The handle field is the shared state: zero means the load failed,
 * and Invoke then returns null without looking anything up. Callers cast the returned Delegate to
 * the type they passed in, as AdminDllWrapper does.
 */
using System.Runtime.InteropServices;
using Melbeno.Log;

namespace Melbeno.CameraCommon
{
    public class DllInvoker
    {
        private static readonly ILogger Logger = Melbeno.Log.LogService.GetLogger();
        [DllImport("kernel32.dll")]
        private static extern nint LoadLibrary(string path);
        [DllImport("kernel32.dll")]
        private static extern nint GetProcAddress(nint lib, string funcName);
        [DllImport("kernel32.dll")]
        private static extern bool FreeLibrary(nint lib);
        [DllImport("kernel32.dll")]
        private static extern bool UnmapViewOfFile(nint lib);
        #region  public
        public DllInvoker(string dllPath)
        {
            _hLib = LoadLibrary(dllPath);

            // A failed load is only logged; the object can still be used, and every Invoke returns
            // null.
            if (_hLib == 0)
            {
                Logger.Error("LoadLibrary failed, path is " + dllPath);
            }
        }
        /// <summary>
        /// Runs on the finalizer thread when the GC collects the invoker, so the library's lifetime
        /// follows the owner's reachability rather than any explicit call.
        /// </summary>
        ~DllInvoker()
        {
            try
            {
                if (!FreeLibrary(_hLib))
                {
                    Logger.Error("FreeLibrary Failed.");
                    if (!UnmapViewOfFile(_hLib))
                    {
                        Logger.Error("UnmapViewOfFile Failed.");
                    }
                }
                else
                {
                    _hLib = 0;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.Message);
            }
        }
        public Delegate? Invoke(string apiName, Type t)
        {
            Delegate? d = null;

            try
            {
                nint api = 0;
                if (_hLib == 0)
                {
                    return null;
                }

                // An unknown export name gives a zero pointer; the conversion then throws, which
                // is logged and leaves d null.
                api = GetProcAddress(_hLib, apiName);
                d = Marshal.GetDelegateForFunctionPointer(api, t);
            }
            catch (Exception e)
            {
                Logger.Error(e.Message);
            }

            return d;
        }
        #endregion
        #region  private
        private nint _hLib;
        #endregion
    }
}
