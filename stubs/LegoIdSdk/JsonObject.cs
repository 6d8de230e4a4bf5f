// Stand-in for the LEGO ID SDK's JSON reader (JsonObject, JSonParser), parsing with Newtonsoft.Json.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JsonObject
{
	private readonly JToken _token;

	internal JsonObject(JToken token)
	{
		_token = token;
	}

	// The member named key of an object, null when this is not an object or has no such member.
	public JsonObject this[string key]
	{
		get
		{
			JObject obj = _token as JObject;
			JToken child = obj != null ? obj[key] : null;
			return child != null ? new JsonObject(child) : null;
		}
	}

	// A string's text, otherwise the value's JSON text ("null", "true", "12", "{...}").
	public string GetRaw()
	{
		return _token.Type == JTokenType.String ? (string)_token : _token.ToString(Formatting.None);
	}

	// False (and value false) when the value is not a boolean.
	public bool GetAsBool(out bool value)
	{
		value = _token.Type == JTokenType.Boolean && (bool)_token;
		return _token.Type == JTokenType.Boolean;
	}
}

public static class JSonParser
{
	// Throws on malformed JSON; null for null text.
	public static JsonObject Parse(string json)
	{
		if (json == null)
			return null;
		using (JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
			return new JsonObject(JToken.ReadFrom(reader));
	}
}
