// Stand-in for UnityEngine.Object: name, instance id, Unity's null check (a destroyed object equals null),
// Instantiate (a copy of the object tree with its fields; references inside the tree point to the copies),
// Destroy (end of frame or after a delay), DestroyImmediate, DontDestroyOnLoad and FindObject(s)OfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int lastId;

		int instanceId = ++lastId;
		string objectName = "";
		internal bool destroyed;

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName()
		{
			return objectName;
		}

		internal virtual void SetName(string value)
		{
			objectName = value;
		}

		public int GetInstanceID()
		{
			return instanceId;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.destroyed;
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = IsNull(x), yNull = IsNull(y);
			if (xNull || yNull)
				return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object exists)
		{
			return !IsNull(exists);
		}

		public override bool Equals(object other)
		{
			if (other == null)
				return destroyed;
			return other is Object o && this == o;
		}

		public override int GetHashCode()
		{
			return instanceId;
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Instantiate(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Instantiate(original, true, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Instantiate(original, false, Vector3.zero, Quaternion.identity);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Cloner.Instantiate(original, true, position, rotation);
		}

		// Done at the end of the frame (after t seconds of game time when t > 0).
		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (!IsNull(obj))
				Engine.pendingDestroy.Add((obj, Time.now + Math.Max(t, 0f)));
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!IsNull(obj))
				Engine.DestroyNow(obj);
		}

		// Marks the object's root GameObject as kept when a scene is loaded.
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component c)
				go = c.gameObject;
			if (go != null)
				go.transform.Root.gameObject.dontDestroyOnLoad = true;
		}

		// Components (or GameObjects) of active objects in the scene; prefab templates are not in the scene.
		public static Object[] FindObjectsOfType(Type type)
		{
			return Find(type, false).ToArray();
		}

		public static Object FindObjectOfType(Type type)
		{
			List<Object> found = Find(type, true);
			return found.Count > 0 ? found[0] : null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Find(typeof(T), false).ConvertAll(o => (T)o).ToArray();
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		static List<Object> Find(Type type, bool firstOnly)
		{
			var found = new List<Object>();
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c))
						found.Add(c);
				if (firstOnly && found.Count > 0)
					break;
			}
			return found;
		}
	}

	// The copying behind Instantiate: the fields JsonUtility's rule serializes (Serial.Fields), as Unity copies an object
	// by serializing it. UnityEngine.Object references to objects of the copied tree go to their copies, others stay
	// shared; arrays and lists are copied element by element, serializable classes field by field (with their
	// serialization callbacks). Fields the rule leaves out keep the values the copy's constructor gave them.
	static class Cloner
	{
		internal static Object Instantiate(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				Object asset = (Object)Serial.Create(original.GetType());
				map[original] = asset;
				CopyFields(original, asset, map);
				asset.name = original.name + "(Clone)";
				return asset;
			}
			var originals = new List<Component>();
			GameObject root = CopyTree(source, null, map, originals);
			root.name = source.name + "(Clone)";
			foreach (Component c in originals)
				CopyFields(c, map[c], map);
			if (place)
			{
				root.transform.position = position;
				root.transform.rotation = rotation;
			}
			if (root.activeInHierarchy)
				Engine.ActivationChanged(root, true);
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map, List<Component> originals)
		{
			var go = new GameObject(source.name) { tag = source.tag, layer = source.layer, isStatic = source.isStatic };
			go.activeSelfField = source.activeSelfField;
			map[source] = go;
			foreach (Component c in source.components)
			{
				Component copy;
				if (c is Transform)
					copy = c.GetType() == typeof(Transform) ? go.transform : go.AddComponent(c.GetType());
				else
					copy = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
				if (c is Behaviour b)
					((Behaviour)copy).enabledField = b.enabledField;
				map[c] = copy;
				originals.Add(c);
			}
			Transform from = source.transform, to = go.transform;
			to.localPosition = from.localPosition;
			to.localRotation = from.localRotation;
			to.localScale = from.localScale;
			if (parent != null)
			{
				to.parentT = parent;
				parent.children.Add(to);
			}
			foreach (Transform child in from.children)
				CopyTree(child.gameObject, to, map, originals);
			return go;
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			(from as ISerializationCallbackReceiver)?.OnBeforeSerialize();
			foreach (FieldInfo f in Serial.Fields(from.GetType()))
				f.SetValue(to, Copy(f.GetValue(from), map));
			(to as ISerializationCallbackReceiver)?.OnAfterDeserialize();
		}

		static object Copy(object value, Dictionary<object, object> map)
		{
			if (value == null || value is string || value.GetType().IsValueType)
				return value;
			if (map.TryGetValue(value, out object copy))
				return copy;
			if (value is Object)
				return value;
			if (value is Array array)
			{
				Array a = (Array)array.Clone();
				map[value] = a;
				for (int i = 0; i < a.Length; i++)
					a.SetValue(Copy(array.GetValue(i), map), i);
				return a;
			}
			if (value is IList list)
			{
				var c = (IList)Activator.CreateInstance(value.GetType());
				map[value] = c;
				foreach (object e in list)
					c.Add(Copy(e, map));
				return c;
			}
			copy = Serial.Create(value.GetType());
			map[value] = copy;
			CopyFields(value, copy, map);
			return copy;
		}
	}
}
