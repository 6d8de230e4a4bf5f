// Stand-in for UnityEngine.Events (UnityAction, UnityEventBase, UnityEvent, UnityEvent<T0>): the persistent listeners
// (bound in the editor; here by a prefab's data, Prefab.cs) are called first, then the listeners added in code in the
// order they were added; an exception in one is logged and the others still run. A persistent listener is a component
// and the name of one of its public methods, called with the event's argument or, if it takes none, with none; it is
// serialized with the event, so Instantiate binds the copy's to the copied component, and one whose component is
// destroyed is skipped.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		[Serializable]
		class PersistentCall
		{
			public Object target;
			public string methodName;

			// The method taking the event's arguments, else the one taking none.
			public void Invoke(object[] args)
			{
				MethodInfo[] methods = target.GetType().GetMethods().Where(m => m.Name == methodName).ToArray();
				MethodInfo method = methods.FirstOrDefault(m => m.GetParameters().Length == args.Length) ?? methods.First(m => m.GetParameters().Length == 0);
				method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : args, null);
			}
		}

		[SerializeField] List<PersistentCall> persistentCalls = new List<PersistentCall>();
		[NonSerialized] List<Delegate> calls = new List<Delegate>();

		// False when the target has no public method of that name taking no argument or one argument.
		internal bool AddPersistentListener(Object target, string methodName)
		{
			if (!target.GetType().GetMethods().Any(m => m.Name == methodName && m.GetParameters().Length <= 1))
				return false;
			persistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
			return true;
		}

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
		protected void Raise(Action<Delegate> call, params object[] args)
		{
			foreach (PersistentCall p in persistentCalls.ToArray())
				if (p.target != null)
					Guard(() => p.Invoke(args));
			foreach (Delegate d in calls.ToArray())
				Guard(() => call(d));
		}

		static void Guard(Action step)
		{
			try
			{
				step();
			}
			catch (Exception e)
			{
				Engine.LogException(e);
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
			Raise(d => ((UnityAction<T0>)d)(arg0), arg0);
		}
	}
}
