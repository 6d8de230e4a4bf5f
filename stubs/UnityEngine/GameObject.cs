// Stand-in for UnityEngine.GameObject: a named object holding its components (the Transform first), active state,
// tag and layer; AddComponent (honouring [RequireComponent], calling Awake and OnEnable at once when active),
// GetComponent(s) (also by interface type or by type name), Find and FindGameObjectsWithTag, and the message
// dispatch that the engine loop and the physics use.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfField = true;
		internal bool dontDestroyOnLoad;
		// Set on the root (or a holder) of a loaded prefab: such objects count as inactive and are not in the scene.
		internal bool isPrefabTemplate;

		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool isStatic { get; set; }

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			Attach(new Transform());
			Engine.objects.Add(this);
		}

		public Transform transform
		{
			get { return (Transform)components[0]; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return activeSelfField; }
		}

		public bool activeInHierarchy
		{
			get { return !destroyed && ActiveInTree && !InTemplate; }
		}

		// Active itself and all its parents (whether or not in a prefab template).
		internal bool ActiveInTree
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parentT)
					if (!t.gameObject.activeSelfField)
						return false;
				return true;
			}
		}

		internal bool InTemplate
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parentT)
					if (t.gameObject.isPrefabTemplate)
						return true;
				return false;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfField == value)
				return;
			bool before = activeInHierarchy;
			activeSelfField = value;
			if (activeInHierarchy != before)
				Engine.ActivationChanged(this, !before);
		}

		internal Component Attach(Component c)
		{
			c.owner = this;
			components.Add(c);
			if (c is MonoBehaviour b)
				Engine.behaviours.Add(b);
			return c;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (r.requiredType != null && !r.requiredType.IsAbstract && GetComponent(r.requiredType) == null)
					AddComponent(r.requiredType);
			if (typeof(Transform).IsAssignableFrom(componentType))
				return ReplaceTransform(componentType);
			Component c = Attach((Component)Activator.CreateInstance(componentType, true));
			if (c is MonoBehaviour b && activeInHierarchy)
			{
				b.awoken = true;
				Engine.Send(b, "Awake");
				b.UpdateEnabled();
			}
			return c;
		}

		// A RectTransform takes the place of the plain Transform, keeping its parent, children and local values.
		Transform ReplaceTransform(Type type)
		{
			Transform old = transform;
			if (type.IsInstanceOfType(old))
				return old;
			var t = (Transform)Activator.CreateInstance(type, true);
			t.owner = this;
			t.localPosition = old.localPosition;
			t.localRotation = old.localRotation;
			t.localScale = old.localScale;
			t.parentT = old.parentT;
			if (old.parentT != null)
				old.parentT.children[old.parentT.children.IndexOf(old)] = t;
			foreach (Transform child in old.children)
			{
				child.parentT = t;
				t.children.Add(child);
			}
			old.children.Clear();
			old.destroyed = true;
			components[0] = t;
			return t;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T t)
					return t;
			return default(T);
		}

		internal Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in components)
				if (c.GetType().Name == type || c.GetType().FullName == type)
					return c;
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] found = Collect<T>(includeInactive, true);
			return found.Length > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return Collect<T>(false, false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return Collect<T>(includeInactive, false);
		}

		// Only active objects are searched.
		public T GetComponentInParent<T>()
		{
			if (!ActiveInTree)
				return default(T);
			for (Transform t = transform; t != null; t = t.parentT)
			{
				T found = t.gameObject.GetComponent<T>();
				if (found != null)
					return found;
			}
			return default(T);
		}

		// Depth first, this object first; inactive objects are skipped unless includeInactive.
		T[] Collect<T>(bool includeInactive, bool firstOnly)
		{
			var list = new List<T>();
			if (includeInactive || ActiveInTree)
				Collect(this, list, includeInactive, firstOnly);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, List<T> list, bool includeInactive, bool firstOnly)
		{
			foreach (Component c in go.components)
			{
				if (c is T t)
				{
					list.Add(t);
					if (firstOnly)
						return;
				}
			}
			foreach (Transform child in go.transform.children)
			{
				if (firstOnly && list.Count > 0)
					return;
				if (includeInactive || child.gameObject.activeSelfField)
					Collect(child.gameObject, list, includeInactive, firstOnly);
			}
		}

		// An active object by name, or by a path from a root object ("Root/Child").
		public static GameObject Find(string name)
		{
			string[] parts = name.Split('/');
			foreach (GameObject go in Engine.objects)
			{
				if (go.name != parts[0] || !go.activeInHierarchy || (parts.Length > 1 && go.transform.parentT != null))
					continue;
				if (parts.Length == 1)
					return go;
				Transform t = go.transform.Find(name.Substring(parts[0].Length + 1));
				if (t != null && t.gameObject.activeInHierarchy)
					return t.gameObject;
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.objects.FindAll(go => go.tag == tag && go.activeInHierarchy).ToArray();
		}

		// Calls the method of that name (any visibility, as many parameters as arguments) on every enabled
		// MonoBehaviour of this object. Awake, OnDestroy, trigger and application messages reach disabled ones too.
		internal void InvokeMessage(string methodName, params object[] args)
		{
			bool always = methodName == "Awake" || methodName == "OnDestroy" || methodName.StartsWith("OnTrigger") || methodName.StartsWith("OnApplication");
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour b && !b.destroyed && (always || b.enabled))
					Engine.Send(b, methodName, args);
		}
	}
}
