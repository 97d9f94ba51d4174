/*
 * Wraps an AsyncCallback so it runs through Post on the synchronization context current at wrap
 * time. A null callback, or no current context, returns the callback unchanged.
 */
using System;
using System.Threading;

namespace Melbeno.ThreadHelpers
{
	public class AsynchronousOperationHelper
	{
		public static AsyncCallback CreateCallBackInCallerThreadContext(AsyncCallback callback)
		{
			if (callback == null)
			{
				return callback;
			}

			SynchronizationContext syncContext = SynchronizationContext.Current;
			if (syncContext == null)
			{
				return callback;
			}
			else
			{
				return new AsyncCallback(asyncResult => syncContext.Post(new SendOrPostCallback(result => callback((IAsyncResult)result)), asyncResult));
			}
		}
	}
}
