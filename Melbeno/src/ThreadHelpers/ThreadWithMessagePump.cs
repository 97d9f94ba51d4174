/*
 * Runs a dedicated STA thread with its own Windows Forms message loop and lets other threads post
 * actions to it. The constructor blocks until that loop's synchronization context is captured.
 * QueueWorkProc and ExitThread post through that context and do nothing once IsThreadLive is
 * false. _threadRunningEvent is the liveness flag: it is set before Application.Run and reset
 * after ThreadExited has been raised.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

namespace Melbeno.ThreadHelpers
{
	public class ThreadWithMessagePump
	{
		System.Windows.Forms.Form _backgroundThreadMainForm = null;
		private SynchronizationContext _executingBackgroundThreadSyncContext;

		public event EventHandler ThreadExited;

		#region Background STA Thread with message loop constructor
		System.Threading.ManualResetEvent _threadRunningEvent = new System.Threading.ManualResetEvent(false);
		public ThreadWithMessagePump(string threadName)
		{
			SynchronizationContext callerSyncContext = SynchronizationContext.Current;
			Thread backgroundStaThread = new Thread(() =>
			{
				// Create message loop windows thread

				// We need to explicitly create a form with hidden window handle,
				// in order to explicitly process windows messages of a not-visible window handle
				_backgroundThreadMainForm = new Form
				{
					AllowTransparency = true,
					Opacity = 100,
					Size = new Size(0, 0),
					ShowInTaskbar = false,
					ShowIcon = false,
				};
				// Reading Handle forces the window to be created now, on this thread, without
				// showing the form.
				_ = _backgroundThreadMainForm.Handle;	// Create handle

				// The SynchronizationContext will be installed if the CurrentMessageLoop is running
				_executingBackgroundThreadSyncContext = SynchronizationContext.Current;

				_threadRunningEvent.Set();

				// Blocks here pumping messages until Application.ExitThread runs on this thread.
				Application.Run();

				_backgroundThreadMainForm = null;
				EventHandler notificationHandler = ThreadExited;
				if (notificationHandler != null)
				{
					if (callerSyncContext == null)
					{
						notificationHandler(this, EventArgs.Empty);
					}
					else
					{
						// Send waits for the handler on the caller's context. IsThreadLive still
						// reports true while the handler runs, because the event is reset only
						// afterwards.
						callerSyncContext.Send(_ => notificationHandler(this, EventArgs.Empty), null);
					}
				}

				_threadRunningEvent.Reset();
			})
			{
				IsBackground = true,
				Name = threadName,
			};
			backgroundStaThread.SetApartmentState(ApartmentState.STA);
			backgroundStaThread.Start();

			// Polls every millisecond while calling DoEvents, so a caller with its own message
			// loop keeps handling messages during startup.
			while (!_threadRunningEvent.WaitOne(1))
			{
				Application.DoEvents();
			}
		}
		#endregion

		public void QueueWorkProc(System.Action procAction, bool isToExitThreadAfterComplete)
		{
			if (!IsThreadLive)
				return;

			System.Action runAndExitAction = () =>
			{
				procAction();
				if (isToExitThreadAfterComplete)
				{
					ExitThreadInMyThreadApartment();
				}
			};

			DispatchTheAction2ThreadMsgQueue(runAndExitAction);
		}

		public void QueueWorkProc(System.Action procAction, System.Action completeCallbackInCallerSyncContext)
		{
			if (!IsThreadLive)
				return;

			SynchronizationContext callerSyncContext = SynchronizationContext.Current;
			System.Action runAndExitAction = () =>
			{
				procAction();
				if (completeCallbackInCallerSyncContext != null)
				{
					if (callerSyncContext != null)
					{
						// Send makes the background thread wait for the callback, so the next
						// posted action starts only after the callback returns.
						callerSyncContext.Send(_ => completeCallbackInCallerSyncContext(), null);
					}
					else
					{
						completeCallbackInCallerSyncContext();
					}
				}
			};

			DispatchTheAction2ThreadMsgQueue(runAndExitAction);
		}

		public void QueueWorkProc(System.Action procAction)
		{
			if (!IsThreadLive)
				return;

			DispatchTheAction2ThreadMsgQueue(procAction);
		}


		public bool IsThreadLive
		{
			get
			{
				return _threadRunningEvent.WaitOne(0);
			}
		}

		public void ExitThread()
		{
			if (IsThreadLive)
			{
				// Closing the form and ending the loop must happen on the owning thread, so the
				// exit is posted rather than run here.
				DispatchTheAction2ThreadMsgQueue(ExitThreadInMyThreadApartment);
			}
		}

		private void ExitThreadInMyThreadApartment()
		{
			if (IsThreadLive)
			{
				_backgroundThreadMainForm.Close();
				Application.ExitThread();
			}
		}


		private void DispatchTheAction2ThreadMsgQueue(System.Action procToRun)
		{
			if (procToRun != null)
			{
				// Post queues the action and returns without waiting for it to run.
				_executingBackgroundThreadSyncContext.Post(_ => procToRun(), null);
			}
		}
	}
}
