/*
 * Runs delegates on a control's owning thread. When InvokeRequired is true they are marshalled
 * with Control.Invoke, and otherwise called directly through DynamicInvoke. GetControlHwnd uses
 * this to read a control's window handle from any thread.
 */
using System;
using System.Windows.Forms;

namespace Melbeno.Gui
{
    public static class ThreadSafeControlAccessor
    {
        public static int GetControlHwnd(Control ctrl)
        {
            if (ctrl == null)
            {
                // A null control yields 0 rather than an exception.
                return 0;
            }
            Func<int> method = () => { return ctrl.Handle.ToInt32(); };
            var retval = (int)Call(ctrl, method);
            return retval;
        }

        public static object Call(Control ctrl, Delegate method)
        {
            if (ctrl.InvokeRequired)
            {
                // Invoke blocks until the UI thread finishes and returns the delegate's return
                // value, boxed.
                return ctrl.Invoke(method);
            }
            else
            {
                // A null argument array suits parameterless delegates such as the Func in
                // GetControlHwnd.
                return method.DynamicInvoke(null);
            }
        }

        public static object Call(Control ctl, Delegate method, params
        object[] args)
        {
            if (ctl.InvokeRequired)
            {
                // The arguments must match the delegate's parameters in count and type on both
                // paths, or the call throws at run time.
                return ctl.Invoke(method, args);
            }
            else
            {
                return method.DynamicInvoke(args);
            }
        }
    }
}
