// Stand-in for the MiniJSON parser (MiniJSON.Json), through Newtonsoft.Json: objects become Dictionary<string, object>,
// arrays List<object>, then string, long, double, bool or null; malformed text gives null.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null)
				return null;
			try
			{
				using (JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
					return Convert(JToken.ReadFrom(reader));
			}
			catch (JsonException)
			{
				return null;
			}
		}

		private static object Convert(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					Dictionary<string, object> obj = new Dictionary<string, object>();
					foreach (JProperty p in ((JObject)token).Properties())
						obj[p.Name] = Convert(p.Value);
					return obj;
				case JTokenType.Array:
					List<object> list = new List<object>();
					foreach (JToken item in (JArray)token)
						list.Add(Convert(item));
					return list;
				case JTokenType.Integer:
					object value = ((JValue)token).Value;
					// An integer too large for a long becomes a double in this stub, while
					// MiniJSON itself gives 0 for it.
					return value is long ? value : (object)(double)token;
				case JTokenType.Float:
					return (double)token;
				case JTokenType.Boolean:
					return (bool)token;
				case JTokenType.Null:
					return null;
				default:
					return (string)token;
			}
		}
	}
}
