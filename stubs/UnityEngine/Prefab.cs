// Stand-in for Unity's prefab assets. A file <path>.prefab.json under Resources.Root holds one GameObject tree:
//	{
//		"name": "GameController",           optional; default: the file name
//		"active": true,                     optional; default true
//		"tag": "LevelMesh", "layer": 8,     optional
//		"position": [0, 1, 0],              optional local position; also {"x":0,"y":1,"z":0}
//		"rotation": [0, 90, 0],             optional local rotation as Euler angles in degrees
//		"scale": [1, 1, 1],                 optional local scale
//		"components": [                     added in this order with AddComponent; an entry whose type the object already
//		                                    has and no earlier entry took (Transform, a RequireComponent one) reuses it
//			{ "type": "GameController",     class name or full name ("Melbevia.Localization.X", "Outer+Nested"), looked up
//			                                in the game's assembly "Game", then "Stubs", then the other loaded assemblies
//			  "enabled": true,              optional (Behaviours)
//			  "fields": { "speed": 2.5, "mode": 1, "names": ["a", "b"], "db": "DB/AreaMapDB",
//			              "target": "#Body/Head", "parts": ["#Body", "#Body/Head"] } },
//			{ "type": "Button",             a Button's "onClick" or an InputField's "onEndEdit": the listeners the editor
//			  "onClick": [ { "target": "#", "method": "DemoMenu.OnLevelsDemo" } ] },
//			                                bound, each a public method of the component of that type on the object
//			                                "target" reaches (a "#" reference, below; default "#"), called with the
//			                                event's argument or, if it takes none, with none
//			"AudioListener"                 a bare type name: the component with no fields given
//		],
//		"children": [ { same shape } ]
//	}
// "fields" are set by JsonUtility rules (Json.cs) once the whole tree exists: public and [SerializeField] fields, no
// properties; enums as numbers (or, in these files, names); Vector3/Color/Rect … as {"x":..} / {"r":..} objects;
// serialized fields not given get the values saved data would have ("" strings, empty arrays and lists, new
// [Serializable] class instances). Engine components (from Stubs) also take their public settable properties by name,
// e.g. {"type": "Text", "fields": {"text": "Play", "fontSize": 24}}, {"type": "Image", "fields": {"sprite": "UI/Star"}}.
// A field of a UnityEngine.Object type (also in arrays and lists) holds either a Resources path, loaded with
// Resources.Load of the field's type (a component type takes that component from the loaded prefab; art with no file is
// a blank placeholder), or a reference into this prefab: "#" is the root and "#Child/Sub" the object reached by child
// names; a GameObject field gets that object, a component field its component of the field's type (a Transform field
// its transform). Every object of the tree is a template (GameObject.isPrefabTemplate): no Awake or other message, no
// Update, not found by FindObjectOfType; Object.Instantiate makes the live copies. Last, Placeholders.Wire(root) gives
// engine-type fields left null a blank child object.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
	internal static class Prefab
	{
		// register is called with the root before any field is read, so a prefab may refer to itself by its path.
		internal static GameObject Build(string name, JObject data, Action<GameObject> register)
		{
			var nodes = new Dictionary<string, GameObject>();
			var pending = new List<KeyValuePair<Component, JObject>>();	// each component with its entry (null: a bare type name)
			GameObject root = Node(data, null, name, "", nodes, pending);
			register(root);
			var context = new Serial.Context
			{
				Fill = true,
				Resolve = (reference, type) => reference.StartsWith("#") ? Local(name, nodes, reference, type) : Resources.Load(reference, type)
			};
			foreach (var entry in pending)
			{
				var fields = entry.Value?["fields"] as JObject;
				Serial.Populate(entry.Key, fields ?? new JObject(), context, 0);
				if (fields != null && entry.Key.GetType().Assembly == typeof(Prefab).Assembly)
					Serial.PopulateProperties(entry.Key, fields, context);
			}
			foreach (var entry in pending)
				foreach (string eventName in new[] { "onClick", "onEndEdit" })
					foreach (JToken call in entry.Value?[eventName] as JArray ?? new JArray())
						Listen(name, nodes, entry.Key, eventName, call);
			Placeholders.Wire(root);
			return root;
		}

		static GameObject Node(JObject data, Transform parent, string name, string path, Dictionary<string, GameObject> nodes, List<KeyValuePair<Component, JObject>> pending)
		{
			var go = new GameObject((string)data["name"] ?? name);
			go.isPrefabTemplate = true;
			if (parent != null)
				go.transform.SetParent(parent, false);
			// Made inactive before its components are added, so that none of them gets a message.
			if (data["active"] != null && !(bool)data["active"])
				go.SetActive(false);
			if (data["tag"] != null)
				go.tag = (string)data["tag"];
			if (data["layer"] != null)
				go.layer = (int)data["layer"];
			if (data["position"] != null)
				go.transform.localPosition = Vector(data["position"]);
			if (data["rotation"] != null)
				go.transform.localRotation = Quaternion.Euler(Vector(data["rotation"]));
			if (data["scale"] != null)
				go.transform.localScale = Vector(data["scale"]);
			if (!nodes.ContainsKey(path))
				nodes[path] = go;

			var taken = new List<Component>();
			foreach (JToken entry in data["components"] as JArray ?? new JArray())
			{
				string typeName = entry.Type == JTokenType.String ? (string)entry : (string)entry["type"];
				Type type = typeName == null ? null : Types.Find(typeName, typeof(Component));
				if (type == null)
				{
					Debug.LogError("Prefab " + name + ": unknown component type " + typeName);
					continue;
				}
				Component component = type == typeof(Transform) ? go.transform : go.GetComponent(type);
				if (component == null || taken.Contains(component))
					component = go.AddComponent(type);
				taken.Add(component);
				if (entry.Type == JTokenType.Object && entry["enabled"] != null && component is Behaviour)
					((Behaviour)component).enabled = (bool)entry["enabled"];
				pending.Add(new KeyValuePair<Component, JObject>(component, entry as JObject));
			}
			foreach (JToken child in data["children"] as JArray ?? new JArray())
			{
				string childName = (string)child["name"] ?? "GameObject";
				Node((JObject)child, go.transform, childName, path.Length == 0 ? childName : path + "/" + childName, nodes, pending);
			}
			return go;
		}

		static Vector3 Vector(JToken token)
		{
			var array = token as JArray;
			if (array != null)
				return new Vector3(array.Count > 0 ? (float)array[0] : 0f, array.Count > 1 ? (float)array[1] : 0f, array.Count > 2 ? (float)array[2] : 0f);
			return new Vector3((float?)token["x"] ?? 0f, (float?)token["y"] ?? 0f, (float?)token["z"] ?? 0f);
		}

		// Binds the event of that name (a Button's onClick, an InputField's onEndEdit) to "Type.Method" on the target.
		static void Listen(string prefab, Dictionary<string, GameObject> nodes, Component component, string eventName, JToken call)
		{
			string method = (string)call["method"] ?? "";
			int dot = method.LastIndexOf('.');
			Type type = dot < 0 ? null : Types.Find(method.Substring(0, dot), typeof(Component));
			Object target = type == null ? null : Local(prefab, nodes, (string)call["target"] ?? "#", type);
			var unityEvent = component.GetType().GetProperty(eventName)?.GetValue(component) as UnityEventBase;
			if (target == null || unityEvent == null || !unityEvent.AddPersistentListener(target, method.Substring(dot + 1)))
				Debug.LogError("Prefab " + prefab + ": cannot bind " + component.GetType().Name + "." + eventName + " to " + method);
		}

		static Object Local(string prefab, Dictionary<string, GameObject> nodes, string reference, Type type)
		{
			GameObject go;
			Object result = null;
			if (nodes.TryGetValue(reference.Substring(1).Trim('/'), out go))
			{
				if (type.IsAssignableFrom(typeof(GameObject)))
					result = go;
				else if (type == typeof(Transform))
					result = go.transform;
				else if (typeof(Component).IsAssignableFrom(type))
					result = go.GetComponent(type);
			}
			if (result == null)
				Debug.LogError("Prefab " + prefab + ": no " + type.Name + " at " + reference);
			return result;
		}
	}
}
