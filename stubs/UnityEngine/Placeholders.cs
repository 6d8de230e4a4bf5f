// Stands in for the wiring a Unity scene or prefab file would hold and ours do not write: every serialized field
// (public or [SerializeField]) of the game's MonoBehaviours in a tree whose type is an engine type (GameObject or an
// engine component such as Text, Image, Button, Animator, Transform) and that is still null gets a new blank child
// object named after the field: the child itself, its transform, or the component of the field's type added to it.
// Fields of the game's own types, and arrays and lists, are left alone. Prefab.cs applies it to every prefab; the host
// applies it to the scene objects it makes.
using System;
using System.Reflection;

namespace UnityEngine
{
	public static class Placeholders
	{
		public static void Wire(GameObject root)
		{
			foreach (MonoBehaviour behaviour in root.GetComponentsInChildren<MonoBehaviour>(true))
			{
				Type type = behaviour.GetType();
				if (type.Namespace != null && type.Namespace.StartsWith("UnityEngine"))
					continue;
				foreach (FieldInfo field in Serial.Fields(type))
				{
					Type fieldType = field.FieldType;
					if (!IsEngineType(fieldType) || (Object)field.GetValue(behaviour) != null)
						continue;
					var child = new GameObject(field.Name);
					child.isPrefabTemplate = behaviour.gameObject.isPrefabTemplate;
					child.transform.SetParent(behaviour.transform, false);
					if (fieldType == typeof(GameObject))
						field.SetValue(behaviour, child);
					else if (fieldType == typeof(Transform))
						field.SetValue(behaviour, child.transform);
					else
						field.SetValue(behaviour, child.GetComponent(fieldType) ?? child.AddComponent(fieldType));
				}
			}
		}

		static bool IsEngineType(Type type)
		{
			return type == typeof(GameObject) || (typeof(Component).IsAssignableFrom(type) && type.Assembly == typeof(Placeholders).Assembly
				&& !type.IsAbstract && type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour));
		}
	}
}
