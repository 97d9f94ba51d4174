/*
 * DoEvents lets the WPF dispatcher process queued work before returning. It queues ExitFrame at
 * Background priority and pushes a nested frame, which handles higher-priority pending work until
 * ExitFrame ends it. Right returns a string's trailing characters.
 */
using System.Windows.Threading;

namespace Melbeno.DecoderSetup.Core
{
    /// <summary>
    /// WPF extention.
    /// </summary>
    public static class WpfApplication
    {
        /// <summary>
        /// One cached delegate is reused by every DoEvents call.
        /// </summary>
        private static DispatcherOperationCallback exitFrameCallback = new DispatcherOperationCallback(ExitFrame);

        public static void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            DispatcherOperation op = Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                exitFrameCallback, frame);
            Dispatcher.PushFrame(frame); //blocks until DispatcherFrame.Continue set to false
            // If the queued exit callback has not run, it is aborted so it cannot end a later
            // frame.
            if (op.Status != DispatcherOperationStatus.Completed)
                op.Abort();
        }

        private static object ExitFrame(object state)
        {
            (state as DispatcherFrame).Continue = false;
            return null;
        }

        public static string Right(this string value, int length)
        {
            // length must be between 0 and value.Length; anything else makes Substring throw
            // ArgumentOutOfRangeException.
            return value.Substring(value.Length - length);
        }
    }
}
