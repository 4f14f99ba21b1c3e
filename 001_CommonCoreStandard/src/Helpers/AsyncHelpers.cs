using System;
using System.Threading.Tasks;

namespace Common.CoreStandard.Helpers
{
	/// <summary>
	/// Runs asynchronous work to the end from synchronous code. The work runs on the thread pool,
	/// so waiting for it cannot block the continuations it needs on the calling thread.
	/// </summary>
	public static class AsyncHelpers
	{
		public static void RunSync(Func<Task> task)
		{
			Task.Run(task).GetAwaiter().GetResult();
		}

		public static T RunSync<T>(Func<Task<T>> task)
		{
			return Task.Run(task).GetAwaiter().GetResult();
		}
	}
}
