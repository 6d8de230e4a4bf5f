// Stand-in for UnityEngine's ScriptableObject: a plain data object; Awake and OnEnable (any visibility, found by
// reflection) run when it is made with CreateInstance, and after its fields are filled when it is loaded as an asset.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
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
			Engine.Send(this, "Awake");
			Engine.Send(this, "OnEnable");
		}
	}
}
