using System.Threading;
using System.Threading.Tasks;

namespace Melbeno.ThreadHelpers
{
	/// <summary>
	/// Each call starts a new background STA thread at the given priority and returns a task for
	/// its work.
	/// </summary>
	public static class TaskHelper
	{
		/// <summary>
		/// Create Snadbox STA Task
		/// </summary>
		public static Task StartStaTask(System.Action action, ThreadPriority priority = ThreadPriority.Normal)
		{
			Task task = new Task(action);

			Thread sandboxStaThread = new Thread(() =>
			{
				try
				{
					task.RunSynchronously();
				}
				catch (System.Exception)
				{
					// Throw Tasks exception, not wrapped within a thread one
					if (task.Exception != null)
						throw task.Exception;
				}
			})
			{
				Priority = priority,
				IsBackground = true
			};
			sandboxStaThread.SetApartmentState(ApartmentState.STA);
			sandboxStaThread.Start();

			return task;
		}

		/// <summary>
		/// Create Sandbox STA Task of a given return type
		/// </summary>
		public static Task<T> StartStaTask<T>(System.Func<T> func, ThreadPriority priority = ThreadPriority.Normal)
		{
			var tcs = new TaskCompletionSource<T>();

			Thread sandboxStaThread = new Thread(() =>
			{
				try
				{
					// func runs on the STA thread. Its exception goes to the returned task instead
					// of escaping the thread.
					tcs.SetResult(func());
				}
				catch (System.Exception ex)
				{
					tcs.SetException(ex);
				}
			})
			{
				Priority = priority,
				IsBackground = true
			};
			sandboxStaThread.SetApartmentState(ApartmentState.STA);
			sandboxStaThread.Start();

			return tcs.Task;
		}
	}
}
