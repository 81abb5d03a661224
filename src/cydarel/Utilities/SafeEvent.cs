using System;
using System.Collections.Generic;
using UnityEngine;

namespace cydarel.Utilities
{
	/// <summary>
	/// An event that invokes a copy of its listeners, logging a listener's exception and going on.
	/// </summary>
	public class SafeEvent
	{
		private readonly List<Action> listeners = new List<Action>();

		public void AddListener(Action listener)
		{
			listeners.Add(listener);
		}

		public void Invoke()
		{
			foreach (Action listener in listeners.ToArray())
			{
				try
				{
					listener();
				}
				catch (Exception exception)
				{
					Debug.LogException(exception);
				}
			}
		}
	}

	/// <summary>
	/// SafeEvent with a value; a listener added with replay gets the last value at once.
	/// </summary>
	public class SafeEvent<T>
	{
		private readonly List<Action<T>> listeners = new List<Action<T>>();
		private bool invoked;
		private T lastValue;

		public void AddListener(Action<T> listener, bool replay = false)
		{
			listeners.Add(listener);

			if (replay && invoked)
			{
				Call(listener, lastValue);
			}
		}

		public void RemoveListener(Action<T> listener)
		{
			listeners.Remove(listener);
		}

		public void Invoke(T value)
		{
			invoked = true;
			lastValue = value;

			foreach (Action<T> listener in listeners.ToArray())
			{
				Call(listener, value);
			}
		}

		private static void Call(Action<T> listener, T value)
		{
			try
			{
				listener(value);
			}
			catch (Exception exception)
			{
				Debug.LogException(exception);
			}
		}
	}
}
