using System;
using System.Threading;
using System.Collections.Concurrent;

namespace Melbeno.ThreadHelpers
{
	/// <summary>
	/// A single STA background thread that runs queued actions one at a time, in queue order.
	/// </summary>
	public sealed class StaBackgroundExecutiveThread
	{
		// Created with the type, so two first readers share one Lazy and one instance.
		private static Lazy<StaBackgroundExecutiveThread> _singletonInstance = new Lazy<StaBackgroundExecutiveThread>();
		public static StaBackgroundExecutiveThread SingletonInstance
		{
			get
			{
				if (_singletonInstance == null)
				{
					// When the _singletonInstance gets accessed, the
					// StaBackgroundExecutiveThread will get constructed
					_singletonInstance = new Lazy<StaBackgroundExecutiveThread>();
				}

				return _singletonInstance.Value;
			}
		}


		/// <summary>
		/// Every instance starts its own thread. The loop never ends, so the thread lasts until the
		/// process exits.
		/// </summary>
		public StaBackgroundExecutiveThread()
		{
			Thread staBackgroundThread = new Thread(ExecutingRoutine)
			{
				Name = "StaBackgroundExecutiveThread[" + this.GetHashCode().ToString() + "]",
				IsBackground = true,
			};
			staBackgroundThread.SetApartmentState(ApartmentState.STA);
			staBackgroundThread.Start();
		}

		private readonly BlockingCollection<Action> _taskQueue = new BlockingCollection<Action>();
		public void EnqueueAsyncTask(Action action)
		{
			_taskQueue.Add(action);
		}

		private void ExecutingRoutine()
		{
			try
			{
				while (true)
				{
					try
					{
						// take a task and run it
						Action task = _taskQueue.Take();
						// Null actions are skipped.
						if (task != null)
						{
							task();
						}
					}
					catch (Exception)
					{
						// An action's exception is swallowed, so the thread keeps serving the
						// queue.
						continue;
					}
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
