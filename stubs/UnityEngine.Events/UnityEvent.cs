// Stand-in for UnityEngine.Events (UnityAction, UnityEventBase, UnityEvent, UnityEvent<T0>): listeners added in code
// are called in the order they were added; an exception in one is logged and the others still run. Persistent
// (inspector) listeners are not kept, so the events serialize as empty objects.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized] List<Delegate> calls = new List<Delegate>();

		protected void Add(Delegate call)
		{
			if (call != null)
				calls.Add(call);
		}

		public void RemoveAllListeners()
		{
			calls.Clear();
		}

		// Calls each listener present when the invocation began; listeners added or removed meanwhile count from the next one.
		protected void Raise(Action<Delegate> call)
		{
			foreach (Delegate d in calls.ToArray())
			{
				try
				{
					call(d);
				}
				catch (Exception e)
				{
					Engine.LogException(e);
				}
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call)
		{
			Add(call);
		}

		public void Invoke()
		{
			Raise(d => ((UnityAction)d)());
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call)
		{
			Add(call);
		}

		public void Invoke(T0 arg0)
		{
			Raise(d => ((UnityAction<T0>)d)(arg0));
		}
	}
}
