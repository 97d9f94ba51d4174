using System;
using System.Threading;
using global::Melbeno.Utils;
using Xunit;

namespace DecoderSetup.Tests.Melbeno
{
    /// <summary>
    /// The WinForms message-loop thread (it needs a display: the tests run under Xvfb).
    /// ThreadWithMessagePump is not tested here: Mono's WinForms synchronization context marshals
    /// every post to the first UI thread of the process, not to the pump thread.
    /// </summary>
    public class MessagePumpTests
    {
        [Fact]
        public void BackgroundMessagePump_OwnsAWindowOnItsThread_UntilStopped()
        {
            var pump = new BackgroundMessagePump();

            Assert.NotEqual(IntPtr.Zero, pump.ReceiverHandle);
            Assert.True(pump.ReceiverControl.InvokeRequired);
            var call = pump.ReceiverControl.BeginInvoke(new Func<int>(() => Thread.CurrentThread.ManagedThreadId));
            Assert.True(call.AsyncWaitHandle.WaitOne(5000));
            int pumpThread = (int)pump.ReceiverControl.EndInvoke(call);
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, pumpThread);

            pump.StopMessagePump();
            Assert.True(pump.ReceiverControl.IsDisposed);
        }
    }
}
