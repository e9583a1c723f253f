/*
 * Lets callers wait in line: Enqueue returns a task that completes only when a later Dequeue
 * releases it, in first-in first-out order. A Dequeue with nobody waiting does nothing and is not
 * remembered.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CyviVex.Common
{
	public class AsyncQueue
	{
		private readonly Queue<TaskCompletionSource<object>> _queue;

		public AsyncQueue()
		{
			_queue = new Queue<TaskCompletionSource<object>>();
		}

		public int Count
		{
			get
			{
				lock ( _queue )
					return _queue.Count;
			}
		}

		public async Task Enqueue()
		{
			var wait = new TaskCompletionSource<object>();
			lock ( _queue )
				_queue.Enqueue( wait );
			await wait.Task;
		}

		public void Dequeue()
		{
			TaskCompletionSource<object> waiter = null;
			lock ( _queue )
			{
				if ( _queue.Count > 0 )
					waiter = _queue.Dequeue();
			}

			// Completed outside the lock, so continuations that run synchronously do not hold it.
			waiter?.SetResult( null );
		}
	}
}
