// Stand-in for the promise library that the game's services use: a small synchronous promise.
using System;
using System.Collections.Generic;

namespace Promises
{
	public interface IPromise
	{
		/// <summary>Runs after this resolves; the returned promise resolves after the handler, rejects if it throws or this rejects.</summary>
		IPromise Then(Action onResolved);
		/// <summary>Runs if this rejects; the returned promise resolves after the handler (or when this resolves).</summary>
		IPromise Catch(Action<Exception> onRejected);
		/// <summary>Runs on either outcome; the returned promise settles like this one unless the handler throws.</summary>
		IPromise Finally(Action onComplete);
	}

	public class Promise : IPromise
	{
		private bool settled;
		private Exception error;
		private List<Action> handlers = new List<Action>();

		public static IPromise Resolved()
		{
			Promise promise = new Promise();
			promise.Resolve();
			return promise;
		}

		public static IPromise Rejected(Exception error)
		{
			Promise promise = new Promise();
			promise.Reject(error);
			return promise;
		}

		private void Resolve()
		{
			Settle(null);
		}

		private void Reject(Exception error)
		{
			Settle(error ?? new Exception("The promise was rejected."));
		}

		public IPromise Then(Action onResolved)
		{
			return Chain(next => Run(next, error == null ? onResolved : null, error));
		}

		public IPromise Catch(Action<Exception> onRejected)
		{
			return Chain(next => Run(next, error == null ? null : () => onRejected(error), null));
		}

		public IPromise Finally(Action onComplete)
		{
			return Chain(next => Run(next, onComplete, error));
		}

		private void Settle(Exception outcome)
		{
			if (settled)
			{
				throw new InvalidOperationException("The promise has already settled.");
			}
			settled = true;
			error = outcome;
			List<Action> pending = handlers;
			handlers = null;
			pending.ForEach(handler => handler());
		}

		// Returns a promise that step settles once this one has settled.
		private IPromise Chain(Action<Promise> step)
		{
			Promise next = new Promise();
			if (settled)
			{
				step(next);
			}
			else
			{
				handlers.Add(() => step(next));
			}
			return next;
		}

		// Runs the handler (if any), then rejects next with its exception or passOn, else resolves it.
		private static void Run(Promise next, Action handler, Exception passOn)
		{
			try
			{
				if (handler != null)
				{
					handler();
				}
			}
			catch (Exception e)
			{
				next.Reject(e);
				return;
			}
			if (passOn != null)
			{
				next.Reject(passOn);
			}
			else
			{
				next.Resolve();
			}
		}
	}
}
