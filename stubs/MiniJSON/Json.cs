// Stand-in for MiniJSON (plug-in): Json.Deserialize/Serialize, with the parsing and writing handed to Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace MiniJSON
{
	/// <summary>
	/// Objects come back as Dictionary&lt;string,object&gt;, arrays as List&lt;object&gt;, whole numbers as
	/// boxed int (long when too big for int), decimals as boxed float, then string, bool or null.
	/// Text that does not parse gives null. Serialize writes floats with a decimal point, so they
	/// read back as floats.
	/// </summary>
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (var reader = new JsonTextReader(new StringReader(json)))
				{
					reader.DateParseHandling = DateParseHandling.None;
					reader.FloatParseHandling = FloatParseHandling.Double;
					if (!reader.Read()) return null;
					object value = ReadValue(reader);
					// Anything but whitespace after the value makes the text invalid.
					if (reader.Read()) return null;
					return value;
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object ReadValue(JsonReader reader)
		{
			switch (reader.TokenType)
			{
				case JsonToken.StartObject:
					var dict = new Dictionary<string, object>();
					while (reader.Read())
					{
						if (reader.TokenType == JsonToken.EndObject) return dict;
						if (reader.TokenType == JsonToken.Comment) continue;
						string key = (string)reader.Value;
						if (!reader.Read()) break;
						dict[key] = ReadValue(reader);
					}
					throw new JsonReaderException("Unterminated object");
				case JsonToken.StartArray:
					var list = new List<object>();
					while (reader.Read())
					{
						if (reader.TokenType == JsonToken.EndArray) return list;
						if (reader.TokenType == JsonToken.Comment) continue;
						list.Add(ReadValue(reader));
					}
					throw new JsonReaderException("Unterminated array");
				case JsonToken.Integer:
					return BoxWhole(reader.Value);
				case JsonToken.Float:
					return (float)Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
				case JsonToken.String:
					return (string)reader.Value;
				case JsonToken.Boolean:
					return (bool)reader.Value;
				case JsonToken.Null:
				case JsonToken.Undefined:
					return null;
				default:
					throw new JsonReaderException("Unexpected token " + reader.TokenType);
			}
		}

		static object BoxWhole(object value)
		{
			if (value is long l)
			{
				if (l >= int.MinValue && l <= int.MaxValue) return (int)l;
				return l;
			}
			// Beyond long (Newtonsoft gives a BigInteger): keep it as a float.
			if (value is System.Numerics.BigInteger big) return (float)(double)big;
			return (float)Convert.ToDouble(value, CultureInfo.InvariantCulture);
		}

		public static string Serialize(object obj)
		{
			var sw = new StringWriter(CultureInfo.InvariantCulture);
			using (var writer = new JsonTextWriter(sw))
			{
				writer.Formatting = Formatting.None;
				WriteValue(writer, obj);
			}
			return sw.ToString();
		}

		static void WriteValue(JsonWriter writer, object value)
		{
			if (value == null)
			{
				writer.WriteNull();
			}
			else if (value is string s)
			{
				writer.WriteValue(s);
			}
			else if (value is bool b)
			{
				writer.WriteValue(b);
			}
			else if (value is IDictionary dict)
			{
				writer.WriteStartObject();
				foreach (DictionaryEntry entry in dict)
				{
					writer.WritePropertyName(entry.Key.ToString());
					WriteValue(writer, entry.Value);
				}
				writer.WriteEndObject();
			}
			else if (value is IList list)
			{
				writer.WriteStartArray();
				foreach (var item in list) WriteValue(writer, item);
				writer.WriteEndArray();
			}
			else if (value is char c)
			{
				writer.WriteValue(c.ToString());
			}
			else if (value is float f)
			{
				writer.WriteValue(f);
			}
			else if (value is double || value is decimal)
			{
				writer.WriteValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
			}
			else if (value is int || value is uint || value is long || value is sbyte
				|| value is byte || value is short || value is ushort)
			{
				writer.WriteValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
			}
			else if (value is ulong ul)
			{
				writer.WriteValue(ul);
			}
			else
			{
				writer.WriteValue(value.ToString());
			}
		}
	}
}
