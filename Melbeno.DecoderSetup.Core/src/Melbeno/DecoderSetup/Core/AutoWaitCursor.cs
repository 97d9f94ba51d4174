/*
 * Shows a wait cursor over the whole WPF application and clears it once the UI dispatcher next
 * goes idle, so callers never need a matching hide call. Show sets a shared busy flag, overrides
 * the mouse cursor and starts an idle-priority timer; the timer's tick resets the flag, removes
 * the override and stops itself.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using SysWinMouse = System.Windows.Input.Mouse;
using SysWinCursors = System.Windows.Input.Cursors;
namespace Melbeno.DecoderSetup.Core
{
    public static class AutoWaitCursor
    {
        /// <summary>
        /// While true, further Show calls do nothing, so at most one timer is pending at a time.
        /// </summary>
        private static bool IsBusy = false;
        /// <summary>
        /// Shows the wait cursor for a short time.
        /// </summary>
        public static void Show()
        {
            AutoWaitCursor.Show(true);
        }

        /// <summary>
        /// Shows the wait cursor if busy is true.
        /// </summary>
        private static void Show(bool busy)
        {
            if (busy != AutoWaitCursor.IsBusy)
            {
                AutoWaitCursor.IsBusy = busy;
                if (AutoWaitCursor.IsBusy)
                {
                    SysWinMouse.OverrideCursor = SysWinCursors.Wait;
                    // This constructor starts the timer at once; at ApplicationIdle priority the
                    // tick waits until pending dispatcher work, such as the caller's blocking
                    // call, has finished.
                    DispatcherTimer timer = new DispatcherTimer(TimeSpan.FromSeconds(0), DispatcherPriority.ApplicationIdle, dispatcherTimer_Tick, Application.Current.Dispatcher);
                }
                else
                {
                    SysWinMouse.OverrideCursor = null;
                }
            }
        }

        private static void dispatcherTimer_Tick(object? sender, EventArgs e)
        {
            DispatcherTimer? timer = sender as DispatcherTimer;
            if (timer != null)
            {
                AutoWaitCursor.Show(false);
                timer.Stop();
            }
        }
    }
}
