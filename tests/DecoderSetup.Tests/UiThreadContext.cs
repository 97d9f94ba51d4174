using System.Collections.Concurrent;
using System.Threading;

namespace DecoderSetup.Tests
{
    /// <summary>
    /// Stands where the program's UI thread is: what the finders post is queued and runs on the
    /// test's thread when it pumps, so the device lists are only touched from one thread.
    /// </summary>
    public class UiThreadContext : SynchronizationContext
    {
        private readonly ConcurrentQueue<(SendOrPostCallback Callback, object State)> _posted = new ConcurrentQueue<(SendOrPostCallback, object)>();

        public override void Post(SendOrPostCallback d, object state)
        {
            _posted.Enqueue((d, state));
        }

        public void Pump()
        {
            while (_posted.TryDequeue(out var item))
            {
                item.Callback(item.State);
            }
        }
    }
}
