/*
 * Runs work on a new background STA thread, then invokes a callback on the synchronization context
 * that was current when Execute was called, or on the worker thread when there was none. The
 * result overload passes taskFunc's value to the callback. The void overload retries a failed
 * thread start.
 */
using System;
using System.Threading;

namespace Melbeno.ThreadHelpers
{
	public static class AsyncStaThreadExecutor
	{
		public static void Execute<TResult>(System.Func<TResult> taskFunc, System.Action<TResult> callbackInCallerSyncContext, ThreadPriority threadPriority = ThreadPriority.Normal)
		{
			SynchronizationContext syncContext = SynchronizationContext.Current;
			Thread staBackgroundThread = new Thread(() =>
			 {
				 TResult executeResult = taskFunc();
				 if (syncContext == null)
				 {
					 callbackInCallerSyncContext(executeResult);
				 }
				 else
				 {
					 // Post returns at once, so the worker thread ends while the callback waits in
					 // the caller's queue. The callback uses the captured executeResult, not the
					 // post state.
					 syncContext.Post(new SendOrPostCallback(result => callbackInCallerSyncContext(executeResult)), null);
				 }
			 })
			{
				Name = "AsyncStaThreadExecutor background STA thread",
				IsBackground = true,
				Priority = threadPriority,
			};
			staBackgroundThread.SetApartmentState(ApartmentState.STA);
			staBackgroundThread.Start();
		}

		public static void Execute(System.Action taskProcess, System.Action callbackInCallerSyncContext, ThreadPriority threadPriority = ThreadPriority.Normal)
		{
			SynchronizationContext syncContext = SynchronizationContext.Current;
			Thread staBackgroundThread = new Thread(() =>
			{
				taskProcess();
				if (syncContext == null)
				{
					callbackInCallerSyncContext();
				}
				else
				{
					syncContext.Post(new SendOrPostCallback(result => callbackInCallerSyncContext()), null);
				}
			})
			{
				Name = "AsyncStaThreadExecutor background STA thread",
				IsBackground = true,
				Priority = threadPriority,
			};
			staBackgroundThread.SetApartmentState(ApartmentState.STA);

			int iRetry = 0;
			// Each OutOfMemoryException from Start is followed by GC.Collect and another attempt.
			// Once iRetry passes 3, the exception is raised to the caller after the loop.
			while (iRetry <= 3)
			{
				try
				{
					iRetry++;
					staBackgroundThread.Start();
				}
				catch (System.OutOfMemoryException)
				{
					GC.Collect();
					continue;
				}

				break;
			}

			if (iRetry > 3)
				throw new System.OutOfMemoryException();
		}
	}
}
