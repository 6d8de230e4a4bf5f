// Stand-in for UnityEngine's Resources, TextAsset and AsyncOperation. Assets are plain files under Resources.Root:
//   <path>.prefab.json                              -> a prefab GameObject (format at the top of Prefab.cs)
//   <path>.asset.json                               -> a ScriptableObject of the requested type, or of the type named by
//                                                      a "$type" key, filled by JsonUtility rules (Object fields as paths)
//   <path>.txt .tsv .csv .bytes .json .xml          -> a TextAsset
// Paths match case-insensitively, as in Unity. Loaded assets are named by their file name and cached per path.
// A path with no file gives null for data (TextAsset, ScriptableObject, the game's own component types) and a blank
// placeholder for art (GameObject, Sprite, Texture2D, Material, Font, Mesh, engine components …) named by the path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

		static readonly string[] textExtensions = { ".txt", ".tsv", ".csv", ".bytes", ".json", ".xml" };
		static string cachedRoot;
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Object> blanks = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly ConditionalWeakTable<Object, string> paths = new ConditionalWeakTable<Object, string>();

		// Engine.Reset: the next Load reads every file again.
		internal static void Forget()
		{
			cachedRoot = null;
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			if (cachedRoot != Root)
			{
				assets.Clear();
				blanks.Clear();
				cachedRoot = Root;
			}
			Object asset;
			bool found = true;
			// A cached asset destroyed since is read again.
			if (!assets.TryGetValue(path, out asset) || asset == null)
				asset = LoadFile(path, type, out found);
			if (found)
			{
				if (type.IsInstanceOfType(asset))
					return asset;
				var prefab = asset as GameObject;
				if (prefab != null && typeof(Component).IsAssignableFrom(type))
					return prefab.GetComponent(type);
				return null;
			}
			return Blank(path, type);
		}

		// The stand-in keeps what it loaded, so there is nothing to free.
		public static void UnloadAsset(Object assetToUnload)
		{
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation();
		}

		// The Resources path an asset (or a component of a prefab) was loaded from, or null; JsonUtility writes Object
		// fields this way.
		internal static string PathOf(Object asset)
		{
			string path;
			if ((object)asset == null)
				return null;
			if (paths.TryGetValue(asset, out path))
				return path;
			var component = asset as Component;
			return component != null && (object)component.gameObject != null && paths.TryGetValue(component.gameObject, out path) ? path : null;
		}

		// found tells whether a file exists (a file that fails to load gives null, logged, and no placeholder).
		static Object LoadFile(string path, Type type, out bool found)
		{
			found = true;
			string file = Find(path + ".prefab.json") ?? Find(path + ".asset.json");
			if (file != null)
			{
				try
				{
					JObject data = JsonUtility.Parse(File.ReadAllText(file));
					if (file.EndsWith(".prefab.json", StringComparison.OrdinalIgnoreCase))
						return Prefab.Build(Name(file, ".prefab.json"), data, root => Register(path, root));
					return LoadAsset(path, Name(file, ".asset.json"), data, type);
				}
				catch (Exception e) when (e is ArgumentException || e is InvalidCastException || e is FormatException)
				{
					Debug.LogError("Resources: " + file + ": " + e.GetType().Name + ": " + e.Message);
					assets.Remove(path);
					return null;
				}
			}
			foreach (string extension in textExtensions)
			{
				file = Find(path + extension);
				if (file != null)
				{
					var text = new TextAsset(File.ReadAllBytes(file));
					text.name = Name(file, extension);
					Register(path, text);
					return text;
				}
			}
			found = false;
			return null;
		}

		static Object LoadAsset(string path, string name, JObject data, Type requested)
		{
			string typeName = (string)data["$type"];
			Type type = typeName != null ? Types.Find(typeName, typeof(ScriptableObject))
				: typeof(ScriptableObject).IsAssignableFrom(requested) && requested != typeof(ScriptableObject) ? requested : null;
			if (type == null)
			{
				Debug.LogError("Resources: " + path + ".asset.json: " + (typeName != null ? "unknown type " + typeName : "no \"$type\" key"));
				return null;
			}
			ScriptableObject asset = ScriptableObject.Make(type);
			asset.name = name;
			Register(path, asset);
			Serial.Populate(asset, data, new Serial.Context { Fill = true }, 0);
			asset.Wake();
			return asset;
		}

		static void Register(string path, Object asset)
		{
			assets[path] = asset;
			paths.AddOrUpdate(asset, path);
		}

		static Object Blank(string path, Type type)
		{
			bool component = typeof(Component).IsAssignableFrom(type);
			if (typeof(TextAsset).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type)
				|| (component && (type.IsAbstract || type.Assembly != typeof(Resources).Assembly || type == typeof(MonoBehaviour) || type == typeof(Behaviour))))
				return null;
			Type made = component || type == typeof(Object) ? typeof(GameObject) : type;
			Object blank;
			if (!blanks.TryGetValue(made.FullName + ":" + path, out blank) || blank == null)
			{
				if (made == typeof(GameObject))
				{
					var go = new GameObject(path);
					go.isPrefabTemplate = true;
					blank = go;
				}
				else
				{
					if (made.IsAbstract || made.GetConstructor(Type.EmptyTypes) == null)
						return null;
					blank = (Object)Activator.CreateInstance(made);
					blank.name = path;
				}
				blanks[made.FullName + ":" + path] = blank;
				paths.AddOrUpdate(blank, path);
			}
			if (!component)
				return blank;
			var holder = (GameObject)blank;
			return holder.GetComponent(type) ?? holder.AddComponent(type);
		}

		static string Name(string file, string extension)
		{
			string name = Path.GetFileName(file);
			return name.Substring(0, name.Length - extension.Length);
		}

		// The file for a Resources-relative name, matching each part case-insensitively when the exact name is absent.
		static string Find(string relative)
		{
			string full = Path.Combine(Root, relative);
			if (File.Exists(full))
				return full;
			string current = Root;
			foreach (string part in relative.Split('/'))
			{
				if (!Directory.Exists(current))
					return null;
				string match = null;
				foreach (string entry in Directory.EnumerateFileSystemEntries(current))
					if (string.Equals(Path.GetFileName(entry), part, StringComparison.OrdinalIgnoreCase))
					{
						match = entry;
						break;
					}
				if (match == null)
					return null;
				current = match;
			}
			return File.Exists(current) ? current : null;
		}
	}

	public class TextAsset : Object
	{
		byte[] data;
		string str;

		internal TextAsset(byte[] bytes)
		{
			data = bytes;
		}

		// Decoded as UTF-8 (a byte-order mark is dropped), as Unity does.
		public string text
		{
			get
			{
				if (str == null)
					using (var reader = new StreamReader(new MemoryStream(data), Encoding.UTF8, true))
						str = reader.ReadToEnd();
				return str;
			}
		}

		public byte[] bytes
		{
			get { return data; }
		}

		public override string ToString()
		{
			return text;
		}
	}

	// The stand-in's asynchronous operations finish at once; the game does not wait for them.
	public class AsyncOperation
	{
	}

	// Finds a type by name in the loaded assemblies (the game's assembly "Game" first, then "Stubs", then the rest):
	// a full name ("Melbevia.Localization.LocalizationConfig", "AreaMapMetaLayer+ColArray") or a plain class name.
	internal static class Types
	{
		static readonly Dictionary<string, Type> cache = new Dictionary<string, Type>();

		internal static Type Find(string name, Type baseType)
		{
			Type found;
			lock (cache)
			{
				if (!cache.TryGetValue(name, out found))
				{
					found = Search(name);
					cache[name] = found;
				}
			}
			return found != null && baseType.IsAssignableFrom(found) ? found : null;
		}

		static Type Search(string name)
		{
			var order = new List<System.Reflection.Assembly>();
			try
			{
				order.Add(System.Reflection.Assembly.Load("Game"));
			}
			catch (Exception)
			{
			}
			order.Add(typeof(Types).Assembly);
			order.AddRange(AppDomain.CurrentDomain.GetAssemblies());
			foreach (var assembly in order)
			{
				Type exact = assembly.GetType(name);
				if (exact != null)
					return exact;
			}
			foreach (var assembly in order)
			{
				if (assembly.IsDynamic)
					continue;
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (System.Reflection.ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type t in types)
					if (t != null && t.Name == name)
						return t;
			}
			return null;
		}
	}
}
