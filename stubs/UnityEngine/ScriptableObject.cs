// Stand-in for UnityEngine's ScriptableObject: a plain data object; Awake and OnEnable (any visibility, found by
// reflection) run when it is made with CreateInstance, and after its fields are filled when it is loaded as an asset.
using System;
using System.Reflection;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject instance = Make(type);
			instance.Wake();
			return instance;
		}

		// A new instance whose Awake/OnEnable have not run yet.
		internal static ScriptableObject Make(Type type)
		{
			var instance = (ScriptableObject)Activator.CreateInstance(type, true);
			instance.name = "";
			return instance;
		}

		internal void Wake()
		{
			Message("Awake");
			Message("OnEnable");
		}

		void Message(string methodName)
		{
			for (Type t = GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
			{
				MethodInfo method = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (method == null)
					continue;
				try
				{
					method.Invoke(this, null);
				}
				catch (TargetInvocationException e)
				{
					Exception inner = e.InnerException ?? e;
					string stack = (inner.StackTrace ?? "").Trim();
					int end = stack.IndexOf('\n');
					Debug.LogError(inner.GetType().Name + ": " + inner.Message + " " + (end < 0 ? stack : stack.Substring(0, end).Trim()));
				}
				return;
			}
		}
	}
}
