// Part of the phone stand-in (no Android counterpart class): the app's one UI thread (Android's main
// Looper) and its SynchronizationContext, so awaits in handlers resume on it. Async void methods
// report OperationStarted/OperationCompleted, which lets the device wait until the UI is idle.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Android
{
	public static partial class Host
	{
		public sealed class UiLoop : SynchronizationContext
		{
			readonly BlockingCollection<(SendOrPostCallback, object)> _queue = new BlockingCollection<(SendOrPostCallback, object)>();
			readonly Thread _thread;
			int _pending;
			int _operations;

			public UiLoop()
			{
				_thread = new Thread(Run) { IsBackground = true, Name = "main" };
				_thread.Start();
			}

			public bool IsCurrent => Thread.CurrentThread == _thread;

			/// <summary>Errors the app threw on the UI thread since the last call (Android would crash).</summary>
			public readonly ConcurrentQueue<Exception> Errors = new ConcurrentQueue<Exception>();

			void Run()
			{
				SetSynchronizationContext(this);
				foreach (var (callback, state) in _queue.GetConsumingEnumerable())
				{
					try { callback(state); }
					catch (Exception e) { Errors.Enqueue(e); }
					finally { Interlocked.Decrement(ref _pending); }
				}
			}

			public override void Post(SendOrPostCallback d, object state)
			{
				Interlocked.Increment(ref _pending);
				_queue.Add((d, state));
			}

			public override void Send(SendOrPostCallback d, object state)
			{
				if (IsCurrent) { d(state); return; }
				Exception error = null;
				using (var done = new ManualResetEventSlim())
				{
					Post(_ => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } }, null);
					done.Wait();
				}
				if (error != null)
					System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
			}

			public override SynchronizationContext CreateCopy() => this;
			public override void OperationStarted() => Interlocked.Increment(ref _operations);
			public override void OperationCompleted() => Interlocked.Decrement(ref _operations);

			public void Post(Action action) => Post(_ => action(), null);
			public void Send(Action action) => Send(_ => action(), null);

			bool Idle => Volatile.Read(ref _pending) == 0 && Volatile.Read(ref _operations) <= 0;

			/// <summary>Waits until nothing is queued and no async void method is running, twice in a row.</summary>
			public bool WaitIdle(TimeSpan timeout)
			{
				var end = DateTime.UtcNow + timeout;
				int quiet = 0;
				while (DateTime.UtcNow < end)
				{
					quiet = Idle ? quiet + 1 : 0;
					if (quiet >= 3)
						return true;
					Thread.Sleep(20);
				}
				return false;
			}
		}
	}
}
