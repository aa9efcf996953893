// Stands in for TaskEx of Microsoft.Bcl.Async (the .NET 4.0 async pack, not served for net48):
// on net48 the same calls are the framework's Task members, so each member hands on to them.
using System.Threading;

namespace System.Threading.Tasks
{
	public static class TaskEx
	{
		public static Task Delay(int millisecondsDelay)
		{
			return Task.Delay(millisecondsDelay);
		}

		public static Task Delay(TimeSpan delay)
		{
			return Task.Delay(delay);
		}

		public static Task Delay(TimeSpan delay, CancellationToken cancellationToken)
		{
			return Task.Delay(delay, cancellationToken);
		}

		public static Task<TResult> FromResult<TResult>(TResult result)
		{
			return Task.FromResult(result);
		}

		public static Task Run(Action action)
		{
			return Task.Run(action);
		}
	}
}
