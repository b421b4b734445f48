// Stand-in for the MiniJSON script (third-party): JSON objects as Dictionary<string, object>, arrays
// as List<object>, whole numbers as long. System.Text.Json does the parsing and writing.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (JsonDocument document = JsonDocument.Parse(json)) return Read(document.RootElement);
			}
			catch (JsonException) { return null; }
		}

		static object Read(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> map = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject()) map[p.Name] = Read(p.Value);
					return map;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in e.EnumerateArray()) list.Add(Read(item));
					return list;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		public static string Serialize(object obj)
		{
			MemoryStream stream = new MemoryStream();
			using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
			{
				Write(writer, obj);
			}
			return Encoding.UTF8.GetString(stream.ToArray());
		}

		static void Write(Utf8JsonWriter w, object value)
		{
			switch (value)
			{
				case null: w.WriteNullValue(); break;
				case string s: w.WriteStringValue(s); break;
				case bool b: w.WriteBooleanValue(b); break;
				case IDictionary map:
					w.WriteStartObject();
					foreach (DictionaryEntry entry in map)
					{
						w.WritePropertyName(entry.Key.ToString());
						Write(w, entry.Value);
					}
					w.WriteEndObject();
					break;
				case IList list:
					w.WriteStartArray();
					foreach (object item in list) Write(w, item);
					w.WriteEndArray();
					break;
				case float f: w.WriteNumberValue(f); break;
				case double d: w.WriteNumberValue(d); break;
				case decimal m: w.WriteNumberValue(m); break;
				case ulong u: w.WriteNumberValue(u); break;
				default:
					// A char is primitive and IConvertible, so this writes it as its numeric code,
					// whereas MiniJSON writes a char as a one-character string.
					if (value is System.IConvertible && value.GetType().IsPrimitive) w.WriteNumberValue(System.Convert.ToInt64(value));
					else w.WriteStringValue(value.ToString());
					break;
			}
		}
	}
}
