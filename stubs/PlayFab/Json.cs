// Stand-in for the PlayFab SDK's JSON layer (PlayFab.Json): a real parser that hands its work to
// Newtonsoft.Json and gives whole numbers as ulong (negative as long), decimals as double, objects
// as JsonObject and arrays as JsonArray, as the game's casts expect.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PlayFab.Json
{
	public class JsonObject : Dictionary<string, object>
	{
		public override string ToString() { return JsonWrapper.SerializeObject(this); }
	}

	public class JsonArray : List<object>
	{
		public JsonArray() { }
		public JsonArray(IEnumerable<object> items) : base(items) { }
		public override string ToString() { return JsonWrapper.SerializeObject(this); }
	}

	public static class JsonWrapper
	{
		private class PlainConverter : JsonConverter
		{
			public override bool CanConvert(Type t) { return t == typeof(JsonObject) || t == typeof(JsonArray); }
			public override object ReadJson(JsonReader reader, Type t, object existing, JsonSerializer serializer) { return Plain(JToken.Load(reader)); }
			public override bool CanWrite { get { return false; } }
			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { }
		}

		private static readonly JsonSerializerSettings settings = new JsonSerializerSettings {
			Converters = { new PlainConverter() },
			DateParseHandling = DateParseHandling.None
		};

		private static object Plain(JToken token)
		{
			switch (token.Type) {
				case JTokenType.Object:
					JsonObject obj = new JsonObject();
					foreach (JProperty p in ((JObject)token).Properties()) obj[p.Name] = Plain(p.Value);
					return obj;
				case JTokenType.Array:
					JsonArray array = new JsonArray();
					array.AddRange(token.Children().Select(Plain));
					return array;
				case JTokenType.Integer:
					object n = ((JValue)token).Value;
					if (n is long l) return l < 0 ? (object)l : (object)(ulong)l;
					return (ulong)(System.Numerics.BigInteger)n;
				case JTokenType.Float: return token.Value<double>();
				case JTokenType.Boolean: return token.Value<bool>();
				case JTokenType.Null:
				case JTokenType.Undefined: return null;
				default: return token.ToString();
			}
		}

		public static object DeserializeObject(string json)
		{
			using (JsonTextReader reader = new JsonTextReader(new System.IO.StringReader(json)) { DateParseHandling = DateParseHandling.None })
				return Plain(JToken.Load(reader));
		}

		public static T DeserializeObject<T>(string json) { return JsonConvert.DeserializeObject<T>(json, settings); }

		public static string SerializeObject(object obj) { return JsonConvert.SerializeObject(obj, settings); }
	}
}
