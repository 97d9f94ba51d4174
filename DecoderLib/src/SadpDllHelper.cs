/*
 * Calls native functions exported by Sadp.dll, which is loaded from the application's base
 * directory through one shared static DllInvoke, by mapping each export onto a typed delegate.
 * Each public method looks up its export by name on every call and then invokes it. GetLastError
 * returns 1 when the lookup yields no delegate, while the other two methods cast the result
 * directly.
 */
using System;
using System.Runtime.InteropServices;
namespace DecoderLib
{
    public class SadpDllHelper
    {
        /// <summary>
        /// This path is built once, when the class is first used, so the library is expected in the
        /// executable's folder.
        /// </summary>
        static readonly DllInvoke Invoker = new DllInvoke(AppDomain.CurrentDomain.BaseDirectory + "Sadp.dll");
        public static uint GetLastError()
        {
            GetLastErrorApi h = Invoker.Invoke("SADP_GetLastError", typeof(GetLastErrorApi)) as GetLastErrorApi;
            if (h != null)
                return h();
            return 1;//未知错误
        }

        public static int StartSadp()
        {
            StartApi h = (StartApi)Invoker.Invoke("SADP_Start_V30", typeof(StartApi));
            // Passes no device-found callback, 0 for the NPF-install flag and no user data.
            return h(null, 0, IntPtr.Zero);
        }

        public static int ActivateDecoder(string sDevSerialNo,string sCommand)
        {
            ActivateApi h = (ActivateApi)Invoker.Invoke("SADP_ActivateDevice", typeof(ActivateApi));
            return h(sDevSerialNo, sCommand);
        }

            //SADP提供了丰富的接口，本接口用来获取相应的出错信息，在函数返回失败可以通过它来获取相应信息。
        private delegate uint GetLastErrorApi();
    
            //启动SADP,加载NPF驱动
        public delegate int MESSAGECALLBACK(ref SADP_DEVICE_INFO lpDeviceInfo, IntPtr pUserData);//SADP_DEVICE_INFO包含了设备信息。 
        private delegate int StartApi (MESSAGECALLBACK pDeviceFindCallBack, int bInstallNPF, IntPtr pUserData);

        //SADP模块从设备接收到的广播消息，将以下面的结构体的形式回调给客户端。
        public struct SADP_DEVICE_INFO
        {
            /// <summary>
            /// Marshalled as a fixed inline 12-byte array, so SizeConst sets this field's size in
            /// the native struct.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12, ArraySubType = UnmanagedType.I1)]
            public byte[] szSeries;//设备型号
        }
        private delegate int ActivateApi(string sDevSerialNO, string sCommand);

    }
}
