/*
 * Binds managed calls to the exports of the native admin-tool library loaded from the
 * application's base directory. Each public method asks the shared DllInvoker for the named
 * export, casts the result to the matching Cdecl delegate type declared below and calls it with
 * the arguments unchanged. If the library failed to load or the export can't be resolved, Invoke
 * yields null and the method returns -1 without calling anything. UdpCamDetector drives the calls
 * in a set order: API mode, init, window registration and refresh settings, then device queries
 * for each notification.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Melbeno.CameraCommon.AdminToolWrapper
{
    public  class AdminDllWrapper
    {
        /// <summary>
        /// One invoker per wrapper; the library is loaded in its constructor and freed only in its
        /// finalizer, so it stays loaded while this wrapper is reachable.
        /// </summary>
        private readonly DllInvoker _invoker;

        /// <summary>
        /// Each delegate type must match its native signature exactly; a StringBuilder parameter is
        /// an output buffer that the native side writes into, bounded by the capacity the caller
        /// gives it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int Ipc2GetChangedDeviceApi(StringBuilder deviceid);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int Ipc2GetInfoIntApi(string str, string name, ref int val);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int Ipc2GetInfoStrApi(string str, string name, StringBuilder val, int valMax);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int Ipc2GetInfoStrEncApi(string str, string name, StringBuilder val, int valMax);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int Ipc2GetInformationApi(string deviceid, StringBuilder info, int infoMax);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int Ipc2InitAdminToolApi(int mdnsPort);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int Ipc2ParseStringApi(string str, StringBuilder output, int bulk_size, int max_bulk);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int Ipc2ResetRefreshRemainCountApi();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int Ipc2SetApiModeApi(int apiMode);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int Ipc2SetMessageApi(nint hwnd, int msg);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int Ipc2SetRefreshIntervalApi(int intervalSec);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int Ipc2SetRefreshLoopCountApi(int count);

        /// <summary>
        /// The path must match the one AdminToolDependenceInstaller writes to; if the file is
        /// absent at this point LoadLibrary fails and every method below returns -1.
        /// </summary>
        public AdminDllWrapper()
        {
            _invoker = new DllInvoker(AppDomain.CurrentDomain.BaseDirectory + "IPAdminTool.dll");
        }

        /// <summary>
        /// UdpCamDetector passes ADM_API2 and calls this before InitAdminTool.
        /// </summary>
        public int SetApiMode(int apiMode)
        {
            // The export is resolved on every call, with no caching. Null means the library isn't
            // loaded or the lookup failed, and the caller then gets -1, which looks the same as a
            // native -1.
            var api = (Ipc2SetApiModeApi?)_invoker.Invoke("IPC2_SetApiMode", typeof(Ipc2SetApiModeApi));
            if (api != null)
            {
                return api(apiMode);
            }
            return -1;
        }

        /// <summary>
        /// UdpCamDetector passes AdminMdnsPort (5353), after setting the API mode.
        /// </summary>
        public int InitAdminTool(int mdnsPort)
        {
            var api = (Ipc2InitAdminToolApi?)_invoker.Invoke("IPC2_InitAdminTool", typeof(Ipc2InitAdminToolApi));
            if (api != null)
            {
                return api(mdnsPort);
            }
            return -1;
        }

        /// <summary>
        /// UdpCamDetector passes its stored window handle and WmNotifyNewDevice (1357); nint
        /// matches the native pointer width.
        /// </summary>
        public int SetMessage(nint hwnd, int msg)
        {
            var api = (Ipc2SetMessageApi?)_invoker.Invoke("IPC2_SetMessage", typeof(Ipc2SetMessageApi));
            if (api != null)
            {
                return api(hwnd, msg);
            }
            return -1;
        }

        /// <summary>
        /// UdpCamDetector sets the loop count to 1 and the interval to 3 seconds, then calls
        /// ResetRefreshRemainCount; RefreshList calls the reset again later.
        /// </summary>
        public int SetRefreshLoopCount(int count)
        {
            var api = (Ipc2SetRefreshLoopCountApi?)_invoker.Invoke("IPC2_SetRefreshLoopCount", typeof(Ipc2SetRefreshLoopCountApi));
            if (api != null)
            {
                return api(count);
            }
            return -1;
        }

        public int SetRefreshInterval(int intervalSec)
        {
            var api = (Ipc2SetRefreshIntervalApi?)_invoker.Invoke("IPC2_SetRefreshInterval", typeof(Ipc2SetRefreshIntervalApi));
            if (api != null)
            {
                return api(intervalSec);
            }
            return -1;
        }

        public int ResetRefreshRemainCount()
        {
            var api = (Ipc2ResetRefreshRemainCountApi?)_invoker.Invoke("IPC2_ResetRefreshRemainCount", typeof(Ipc2ResetRefreshRemainCountApi));
            if (api != null)
            {
                return api();
            }
            return -1;
        }

        /// <summary>
        /// No buffer length is passed to the native side, so the caller's StringBuilder capacity is
        /// the only bound; GetCam allocates 1024 and treats a result of 0 or less as no device.
        /// </summary>
        public int GetChangedDevice(StringBuilder deviceid)
        {
            var api = (Ipc2GetChangedDeviceApi?)_invoker.Invoke("IPC2_GetChangedDevice", typeof(Ipc2GetChangedDeviceApi));
            if (api != null)
            {
                return api(deviceid);
            }
            return -1;

        }

        /// <summary>
        /// infoMax should equal info's capacity; GetCam passes 2048 for a 2048-capacity builder,
        /// then feeds info's text to the Get_info_* calls.
        /// </summary>
        public int GetInformation(string deviceid, StringBuilder info, int infoMax)
        {
            var api = (Ipc2GetInformationApi?)_invoker.Invoke("IPC2_GetInformation", typeof(Ipc2GetInformationApi));
            if (api != null)
            {
                return api(deviceid, info, infoMax);
            }
            return -1;

        }

        /// <summary>
        /// GetCam passes the text from GetInformation as str and a key such as "eth_ip" as name;
        /// valMax is val's capacity, e.g. 64.
        /// </summary>
        public int Get_info_str(string str, string name, StringBuilder val, int valMax)
        {
            var api = (Ipc2GetInfoStrApi?)_invoker.Invoke("IPC2_get_info_str", typeof(Ipc2GetInfoStrApi));
            if (api != null)
            {
                return api(str, name, val, valMax);
            }
            return -1;
        }
        /// <summary>
        /// Takes the same arguments as Get_info_str but calls a separate export; GetCam uses it
        /// only for the "description" key, with a 1024-character buffer.
        /// </summary>
        public int Get_info_str_enc(string str, string name, StringBuilder val, int valMax)
        {
            var api = (Ipc2GetInfoStrEncApi?)_invoker.Invoke("IPC2_get_info_str_enc", typeof(Ipc2GetInfoStrEncApi));
            if (api != null)
            {
                return api(str, name, val, valMax);
            }
            return -1;
        }


        /// <summary>
        /// val is passed by reference so the native side can write it in place; when the export is
        /// missing, val keeps its old value and -1 comes back, which GetCam's eth_count check
        /// treats as failure.
        /// </summary>
        public int Get_info_int(string str, string name, ref int val)
        {
            var api = (Ipc2GetInfoIntApi?)_invoker.Invoke("IPC2_get_info_int", typeof(Ipc2GetInfoIntApi));
            if (api != null)
            {
                return api(str, name, ref val);
            }
            return -1;
        }

        /// <summary>
        /// Forwards all four arguments unchanged; the -1 fallback applies as in the other methods.
        /// </summary>
        public int Parse_string(string str, StringBuilder output, int bulkSize, int maxBulk)
        {
            var api = (Ipc2ParseStringApi?)_invoker.Invoke("IPC2_parse_string", typeof(Ipc2ParseStringApi));
            if (api != null)
            {
                return api(str, output, bulkSize, maxBulk);
            }

            return -1;
        }
    }
}
