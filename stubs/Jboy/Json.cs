// Replacement for Jboy, the JSON library: codecs registered per type with Json.AddCodec write and
// read real JSON text through JsonWriter and JsonReader (System.Text.Json underneath). The reader
// checks every token it is asked for: another token, or a property of another name, throws
// JsonException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace Jboy
{
	public static class Json
	{
		static readonly Dictionary<Type, KeyValuePair<Func<JsonReader, object>, Action<JsonWriter, object>>> codecs =
			new Dictionary<Type, KeyValuePair<Func<JsonReader, object>, Action<JsonWriter, object>>>();

		public static void AddCodec<T>(Func<JsonReader, object> reader, Action<JsonWriter, object> writer)
		{
			codecs[typeof(T)] = new KeyValuePair<Func<JsonReader, object>, Action<JsonWriter, object>>(reader, writer);
		}

		/// <summary>The JSON text of a value, by the codec of its type (uGameDB's Set uses it).</summary>
		internal static string WriteObject(object value)
		{
			if (value == null)
				return "null";
			var writer = new JsonWriter();
			Codec(value.GetType()).Value(writer, value);
			return writer.ToString();
		}

		/// <summary>A value of type T read from JSON text by T's codec; all of the text must be read.</summary>
		internal static T ReadObject<T>(string json)
		{
			var reader = new JsonReader(json);
			object value = Codec(typeof(T)).Key(reader);
			reader.ReadEnd();
			return (T)value;
		}

		static KeyValuePair<Func<JsonReader, object>, Action<JsonWriter, object>> Codec(Type type)
		{
			KeyValuePair<Func<JsonReader, object>, Action<JsonWriter, object>> codec;
			if (!codecs.TryGetValue(type, out codec))
				throw new JsonException("Jboy: no codec registered for " + type.FullName);
			return codec;
		}
	}

	public class JsonWriter
	{
		readonly MemoryStream stream = new MemoryStream();
		readonly Utf8JsonWriter writer;

		internal JsonWriter()
		{
			writer = new Utf8JsonWriter(stream);
		}

		public void WriteObjectStart() { writer.WriteStartObject(); }
		public void WriteObjectEnd() { writer.WriteEndObject(); }
		public void WritePropertyName(string name) { writer.WritePropertyName(name); }
		public void WriteNumber(double value) { writer.WriteNumberValue(value); }

		public override string ToString()
		{
			writer.Flush();
			return Encoding.UTF8.GetString(stream.ToArray());
		}
	}

	public class JsonReader
	{
		// The text as a flat list of tokens: (kind, property name or number).
		readonly List<KeyValuePair<JsonTokenType, object>> tokens = new List<KeyValuePair<JsonTokenType, object>>();
		int next;

		internal JsonReader(string json)
		{
			var reader = new Utf8JsonReader(Encoding.UTF8.GetBytes(json));
			while (reader.Read()) {
				object value = null;
				if (reader.TokenType == JsonTokenType.PropertyName || reader.TokenType == JsonTokenType.String)
					value = reader.GetString();
				else if (reader.TokenType == JsonTokenType.Number)
					value = reader.GetDouble();
				tokens.Add(new KeyValuePair<JsonTokenType, object>(reader.TokenType, value));
			}
		}

		public void ReadObjectStart() { Take(JsonTokenType.StartObject, "an object start"); }
		public void ReadObjectEnd() { Take(JsonTokenType.EndObject, "an object end"); }

		public void ReadPropertyName(string name)
		{
			string found = (string)Take(JsonTokenType.PropertyName, "property \"" + name + "\"");
			if (found != name)
				throw new JsonException("Jboy: expected property \"" + name + "\" but read \"" + found + "\"");
		}

		public double ReadNumber()
		{
			return (double)Take(JsonTokenType.Number, "a number");
		}

		internal void ReadEnd()
		{
			if (next < tokens.Count)
				throw new JsonException("Jboy: expected the end of the text but read " + tokens[next].Key);
		}

		object Take(JsonTokenType kind, string what)
		{
			if (next >= tokens.Count)
				throw new JsonException("Jboy: expected " + what + " but the text ended");
			var token = tokens[next];
			if (token.Key != kind)
				throw new JsonException("Jboy: expected " + what + " but read " + token.Key);
			next++;
			return token.Value;
		}
	}
}
