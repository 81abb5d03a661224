// Stand-in for the promise library that the game's services use: a small synchronous promise.
using System;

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

	/// <summary>Settled when made: every call here answers at once.</summary>
	public class Promise : IPromise
	{
		private readonly Exception error;

		private Promise(Exception error)
		{
			this.error = error;
		}

		public static IPromise Resolved()
		{
			return new Promise(null);
		}

		public static IPromise Rejected(Exception error)
		{
			return new Promise(error ?? new Exception("The promise was rejected."));
		}

		public IPromise Then(Action onResolved)
		{
			return Run(error == null ? onResolved : null, error);
		}

		public IPromise Catch(Action<Exception> onRejected)
		{
			return Run(error == null ? null : () => onRejected(error), null);
		}

		public IPromise Finally(Action onComplete)
		{
			return Run(onComplete, error);
		}

		// Runs the handler (if any); the promise returned rejects with its exception or passOn, else resolves.
		private static IPromise Run(Action handler, Exception passOn)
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
				return Rejected(e);
			}
			return passOn != null ? Rejected(passOn) : Resolved();
		}
	}
}
