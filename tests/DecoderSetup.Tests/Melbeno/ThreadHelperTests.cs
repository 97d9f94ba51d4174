/*
 * Checks that the thread helpers run work on STA threads and hand results or errors back.
 * TaskHelper.StartStaTask returns a task for either a function or an action, and a thrown
 * exception surfaces as an AggregateException from Wait. AsyncStaThreadExecutor posts its callback
 * to the synchronization context captured at the call, which the test drains with
 * UiThreadContext.Pump on its own thread; without a context, the callback still runs.
 * StaBackgroundExecutiveThread runs queued work in order past failures and nulls. DelayRunner runs
 * only the last action it was given, once, after the delay.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using global::Melbeno.ThreadHelpers;
using global::Melbeno.Utils;
using Xunit;

namespace DecoderSetup.Tests.Melbeno
{
    /// <summary>
    /// Work runs on the thread kind the helpers promise, and results come back in the caller's
    /// context.
    /// </summary>
    public class ThreadHelperTests
    {
        [Fact]
        public void TaskHelper_RunsOnAnStaThread_AndHandsBackItsException()
        {
            var apartment = TaskHelper.StartStaTask(() => Thread.CurrentThread.GetApartmentState());
            Assert.True(apartment.Wait(5000));
            Assert.Equal(ApartmentState.STA, apartment.Result);

            // The type argument is given because the lambda only throws, so the return type cannot
            // be inferred.
            var failing = TaskHelper.StartStaTask<int>(() => throw new InvalidOperationException("decoder"));
            // Wait rethrows the work's exception wrapped in an AggregateException.
            var error = Assert.Throws<AggregateException>(() => failing.Wait(5000));
            Assert.IsType<InvalidOperationException>(error.InnerException);

            ApartmentState actionApartment = ApartmentState.Unknown;
            // The action overload also runs on an STA thread; the variable captured by the lambda
            // reports the apartment.
            Assert.True(TaskHelper.StartStaTask(() => { actionApartment = Thread.CurrentThread.GetApartmentState(); }).Wait(5000));
            Assert.Equal(ApartmentState.STA, actionApartment);
        }

        [Fact]
        public void AsyncStaThreadExecutor_CallsBackInTheCallersContext()
        {
            var context = new UiThreadContext();
            // Set before Execute, so the executor captures this context and posts its callback to
            // it.
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                int callbackThread = -1;
                ApartmentState workApartment = ApartmentState.Unknown;
                AsyncStaThreadExecutor.Execute(() => { workApartment = Thread.CurrentThread.GetApartmentState(); return 42; },
                    result => callbackThread = result == 42 ? Thread.CurrentThread.ManagedThreadId : -2);

                var deadline = DateTime.UtcNow.AddSeconds(5);
                // -1 means not called yet; pumping runs posted callbacks on this thread, and the
                // loop gives up after five seconds.
                while (callbackThread == -1 && DateTime.UtcNow < deadline)
                {
                    context.Pump();
                    Thread.Sleep(10);
                }
                Assert.Equal(Thread.CurrentThread.ManagedThreadId, callbackThread);
                Assert.Equal(ApartmentState.STA, workApartment);
            }
            finally
            {
                // The context is cleared so later tests on this thread do not post into it.
                SynchronizationContext.SetSynchronizationContext(null);
            }

            var done = new ManualResetEventSlim();
            // With no context set, nobody pumps, so completion is awaited through an event set by
            // the callback.
            AsyncStaThreadExecutor.Execute(() => { }, () => done.Set());
            Assert.True(done.Wait(5000));
        }

        [Fact]
        public void StaBackgroundExecutiveThread_RunsQueuedWorkInOrder_PastAFailure()
        {
            var order = new ConcurrentQueue<int>();
            var done = new ManualResetEventSlim();
            var executive = new StaBackgroundExecutiveThread();
            executive.EnqueueAsyncTask(() => order.Enqueue(1));
            // A throwing task and a null entry must not stop the queue, so the last task still
            // runs and the order reads 1 then 2.
            executive.EnqueueAsyncTask(() => throw new InvalidOperationException());
            executive.EnqueueAsyncTask(null);
            // Stores -2 instead of 2 if the queue's thread is not STA.
            executive.EnqueueAsyncTask(() => { order.Enqueue(Thread.CurrentThread.GetApartmentState() == ApartmentState.STA ? 2 : -2); done.Set(); });

            Assert.True(done.Wait(5000));
            Assert.Equal(new[] { 1, 2 }, order.ToArray());
        }

        [Fact]
        public void DelayRunner_RunsOnceAfterTheDelayInTheGivenContext()
        {
            var context = new UiThreadContext();
            int runs = 0;
            var started = DateTime.UtcNow;
            var runner = new DelayRunner();
            // A second call replaces the first action.
            runner.DelayRun(150, () => runs += 100, context);
            runner.DelayRun(150, () => runs++, context);

            // The pump loop runs on a pool thread and stops at the first run or after five
            // seconds.
            var pump = Task.Run(() =>
            {
                var deadline = DateTime.UtcNow.AddSeconds(5);
                while (runs == 0 && DateTime.UtcNow < deadline)
                {
                    context.Pump();
                    Thread.Sleep(10);
                }
            });
            Assert.True(pump.Wait(10000));
            // Exactly one run, of the second action: 1, not 100 or 101.
            Assert.Equal(1, runs);
            // 140 ms, not 150, leaves room for timer and clock granularity.
            Assert.True(DateTime.UtcNow - started >= TimeSpan.FromMilliseconds(140));
            // Waiting past another full delay and pumping again must not add a second run.
            Thread.Sleep(300);
            context.Pump();
            Assert.Equal(1, runs);
        }
    }
}
