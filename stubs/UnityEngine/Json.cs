// Stand-in for UnityEngine's JsonUtility and ISerializationCallbackReceiver, written over Newtonsoft.Json with
// Unity's serialization rules: public fields and [SerializeField] non-public fields (base classes first), no properties,
// no static/const/readonly/[NonSerialized] fields; primitives, strings, enums (as ints), [Serializable] classes and
// structs (by their fields, also classes deriving from Dictionary<,>), T[] and List<T>; other types are skipped.
// A field of a UnityEngine.Object type holds a Resources path string. The same rules fill prefab components and
// ScriptableObject assets (Resources.cs, Prefab.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}

	public static class JsonUtility
	{
		public static string ToJson(object obj)
		{
			if (obj == null)
				return "";
			return Serial.WriteObject(obj, obj.GetType(), 0).ToString(Formatting.None);
		}

		public static T FromJson<T>(string json)
		{
			if (string.IsNullOrEmpty(json))
				return default(T);
			object result = Serial.Create(typeof(T));
			Serial.Populate(result, Parse(json), new Serial.Context(), 0);
			return (T)result;
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (string.IsNullOrEmpty(json))
				return;
			Serial.Populate(objectToOverwrite, Parse(json), new Serial.Context(), 0);
		}

		internal static JObject Parse(string json)
		{
			JToken token;
			try
			{
				// Strings stay strings (no date conversion).
				using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
					token = JToken.ReadFrom(reader);
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message);
			}
			JObject obj = token as JObject;
			if (obj == null)
				throw new ArgumentException("JSON text is not an object");
			return obj;
		}
	}

	// The field walk shared by JsonUtility, the asset loader and the prefab loader.
	internal static class Serial
	{
		const int MaxDepth = 10;
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		internal class Context
		{
			// Fill: give every serialized field a value as Unity's editor-saved data does (strings "", empty arrays and
			// lists, new instances of serializable classes) and bring ISerializationCallbackReceiver lists up to date.
			public bool Fill;
			// Turns a reference string into an object of the field's type; Resources.Load unless a prefab overrides it.
			public Func<string, Type, Object> Resolve = Resources.Load;
		}

		internal static FieldInfo[] Fields(Type type)
		{
			lock (fieldCache)
			{
				FieldInfo[] result;
				if (fieldCache.TryGetValue(type, out result))
					return result;
				var chain = new List<Type>();
				for (Type t = type; t != null && !IsBase(t); t = t.BaseType)
					chain.Insert(0, t);
				var list = new List<FieldInfo>();
				foreach (Type t in chain)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsInitOnly && !f.IsNotSerialized && IsSerializable(f.FieldType))
							list.Add(f);
				result = list.ToArray();
				fieldCache[type] = result;
				return result;
			}
		}

		// Where the field walk stops: the engine's own object classes and anything from the .NET library.
		static bool IsBase(Type t)
		{
			return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
				|| t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || IsSystem(t);
		}

		static bool IsSystem(Type t)
		{
			return t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System."));
		}

		static bool IsPrimitive(Type t)
		{
			return t.IsPrimitive || t == typeof(string) || t.IsEnum;
		}

		static Type ElementType(Type t)
		{
			if (t.IsArray)
				return t.GetArrayRank() == 1 ? t.GetElementType() : null;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return t.GetGenericArguments()[0];
			return null;
		}

		internal static bool IsSerializable(Type t)
		{
			if (IsPrimitive(t) || typeof(Object).IsAssignableFrom(t))
				return t != typeof(IntPtr) && t != typeof(UIntPtr);
			Type element = ElementType(t);
			if (element != null)
				return ElementType(element) == null && IsSerializable(element);
			return IsComposite(t);
		}

		// A class or struct serialized by its own fields.
		static bool IsComposite(Type t)
		{
			if (t.IsAbstract || t.IsInterface || t.IsPointer || t.IsByRef || t.ContainsGenericParameters || IsSystem(t)
				|| typeof(Delegate).IsAssignableFrom(t))
				return false;
			if ((t.Attributes & TypeAttributes.Serializable) != 0)
				return true;
			// The engine's own value types and the serializable engine classes.
			if (t.Assembly == typeof(Serial).Assembly)
			{
				if (t.IsValueType)
					return true;
				for (Type b = t; b != null; b = b.BaseType)
					if (b.Name == "AnimationCurve" || b.Name == "Gradient" || b.Name == "UnityEventBase")
						return true;
			}
			return false;
		}

		internal static object Create(Type t)
		{
			if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(t, true);
			return RuntimeHelpers.GetUninitializedObject(t);
		}

		internal static JObject WriteObject(object obj, Type type, int depth)
		{
			var receiver = obj as ISerializationCallbackReceiver;
			if (receiver != null)
				receiver.OnBeforeSerialize();
			var result = new JObject();
			foreach (FieldInfo f in Fields(type))
			{
				JToken value = Write(f.GetValue(obj), f.FieldType, depth + 1);
				if (value != null)
					result[f.Name] = value;
			}
			return result;
		}

		static JToken Write(object value, Type type, int depth)
		{
			if (type == typeof(string))
				return new JValue((string)value ?? "");
			if (type.IsEnum)
				return new JValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
			if (type == typeof(char))
				return new JValue((int)(char)value);
			if (type.IsPrimitive)
				return new JValue(value);
			if (typeof(Object).IsAssignableFrom(type))
				return new JValue(Resources.PathOf(value as Object));
			Type element = ElementType(type);
			if (element != null)
			{
				var array = new JArray();
				if (value != null)
					foreach (object item in (IEnumerable)value)
					{
						JToken token = Write(item, element, depth);
						if (token != null)
							array.Add(token);
					}
				return array;
			}
			if (depth > MaxDepth)
				return null;
			return WriteObject(value ?? Create(type), type, depth);
		}

		// Sets the serialized fields of target from data; fields missing from data keep their values (filled only in Fill mode).
		internal static void Populate(object target, JObject data, Context context, int depth)
		{
			var receiver = target as ISerializationCallbackReceiver;
			if (receiver != null && context.Fill)
				receiver.OnBeforeSerialize();
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				object value;
				if (Read(data[f.Name], f.FieldType, f.GetValue(target), context, depth + 1, out value))
					f.SetValue(target, value);
			}
			if (receiver != null)
				receiver.OnAfterDeserialize();
		}

		// For engine components in prefab files: keys of data that name no serialized field set the public settable
		// property of that name (Text "text", Image "sprite", Camera "fieldOfView" …), read by the same rules.
		internal static void PopulateProperties(object target, JObject data, Context context)
		{
			Type type = target.GetType();
			foreach (JProperty entry in data.Properties())
			{
				if (Array.Exists(Fields(type), f => f.Name == entry.Name))
					continue;
				PropertyInfo property = type.GetProperty(entry.Name, BindingFlags.Instance | BindingFlags.Public);
				if (property == null || !property.CanWrite || property.GetIndexParameters().Length > 0 || !IsSerializable(property.PropertyType))
					continue;
				object value;
				if (Read(entry.Value, property.PropertyType, property.CanRead ? property.GetValue(target) : null, context, 1, out value))
					property.SetValue(target, value);
			}
		}

		// token is null when the field is absent. Returns false when the field should keep its value.
		static bool Read(JToken token, Type type, object existing, Context context, int depth, out object value)
		{
			value = existing;
			if (token == null)
				return context.Fill && FillValue(type, existing, context, depth, out value);
			if (IsPrimitive(type))
				return ReadScalar(token, type, out value);
			if (typeof(Object).IsAssignableFrom(type))
			{
				string path = token.Type == JTokenType.String ? (string)token : null;
				value = string.IsNullOrEmpty(path) ? null : context.Resolve(path, type);
				return true;
			}
			Type element = ElementType(type);
			if (element != null)
			{
				var items = token as JArray;
				if (items == null)
					return false;
				bool composite = !IsPrimitive(element) && !typeof(Object).IsAssignableFrom(element);
				var list = new List<object>();
				foreach (JToken item in items)
				{
					object v;
					Read(item, element, composite ? Create(element) : null, context, depth, out v);
					if (v == null && element.IsValueType)
						v = Activator.CreateInstance(element);
					list.Add(v);
				}
				value = MakeCollection(type, element, list);
				return true;
			}
			var fields = token as JObject;
			if (fields == null || depth > MaxDepth)
				return false;
			object target = existing != null && existing.GetType() == type ? existing : Create(type);
			Populate(target, fields, context, depth);
			value = target;
			return true;
		}

		// Strings, numbers, bools and enums (given as numbers or, in hand-written data, by name); a value that does not
		// convert leaves the field as it was.
		static bool ReadScalar(JToken token, Type type, out object value)
		{
			value = null;
			try
			{
				if (type == typeof(string))
					value = token.Type == JTokenType.Null ? "" : (string)token;
				else if (token.Type == JTokenType.String && type.IsEnum)
					value = Enum.Parse(type, (string)token, true);
				else if (type == typeof(bool) && token.Type == JTokenType.Boolean)
					value = (bool)token;
				else
				{
					object raw = ((JValue)token).Value;
					if (raw is bool)
						raw = (bool)raw ? 1 : 0;
					if (raw is double && type != typeof(float) && type != typeof(double))
						raw = Math.Truncate((double)raw);
					if (type == typeof(bool))
						value = Convert.ToDouble(raw, CultureInfo.InvariantCulture) != 0;
					else if (type.IsEnum)
						value = Enum.ToObject(type, Convert.ToInt64(raw, CultureInfo.InvariantCulture));
					else
						value = Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
				}
				return true;
			}
			catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
			{
				return false;
			}
		}

		static bool FillValue(Type type, object existing, Context context, int depth, out object value)
		{
			value = existing;
			if (type == typeof(string))
			{
				value = existing ?? "";
				return true;
			}
			if (IsPrimitive(type) || typeof(Object).IsAssignableFrom(type))
				return false;
			Type element = ElementType(type);
			if (element != null)
			{
				var list = new List<object>();
				if (existing != null)
					foreach (object item in (IEnumerable)existing)
					{
						object v;
						FillValue(element, item, context, depth, out v);
						list.Add(v);
					}
				value = MakeCollection(type, element, list);
				return true;
			}
			if (depth > MaxDepth)
				return false;
			object target = existing ?? Create(type);
			Populate(target, new JObject(), context, depth);
			value = target;
			return true;
		}

		static object MakeCollection(Type type, Type element, List<object> items)
		{
			if (type.IsArray)
			{
				Array array = Array.CreateInstance(element, items.Count);
				for (int i = 0; i < items.Count; i++)
					array.SetValue(items[i], i);
				return array;
			}
			var list = (IList)Activator.CreateInstance(type);
			foreach (object item in items)
				list.Add(item);
			return list;
		}
	}
}
