using System;
using Newtonsoft.Json;
using VelnoLin.Tools.Exceptions;

namespace VelnoLin.Tools.Extensions.JsonConverters
{
	/// <summary>
	/// JsonConverter to serialize/deserialize nullable int values.
	/// </summary>
	public class FenterixNullableIntJsonConverter : JsonConverter
	{
		/// <summary>
		/// Returns true if this converter can convert type for serialization/deserialization.
		/// </summary>
		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(int?);
		}

		/// <summary>
		/// Convert Json reader into a nullable int.
		/// </summary>
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			// Expected shape is {"NI_":{"NullableInt":100}} or {"NI_":{"NullableInt":"NULL"}},
			// matching WriteJson.
			int? nullableInt = null;
			string readAsString;

			// A null token is read as a null value.
			if (reader.TokenType == JsonToken.Null)
				return nullableInt;

			// Step 1: We had better actually get an object
			if (reader.TokenType != JsonToken.StartObject)
				throw new FenterixCastException();
			else
				reader.Read();

			// Step 2: This object needs to start with the prefix "NI_"
			if (reader.TokenType != JsonToken.PropertyName)
				throw new FenterixCastException();

			if (!((string) reader.Value).Equals("NI_"))
				throw new FenterixCastException();
			else
				reader.Read();

			// Step 3:  This should now be something like "{"NullableInt":"NULL"}" or {"NullableInt":100}
			if (reader.TokenType == JsonToken.StartObject)
			{
				reader.Read();

				if (reader.TokenType == JsonToken.PropertyName && ((string) reader.Value).Equals("NullableInt"))
				{
					// Step 4: Deserialize the value to an actual int or null.
					readAsString = reader.ReadAsString();

					// Any value that is not "NULL" and does not parse as an int also yields null
					// rather than an error.
					if (!readAsString.Equals("NULL") && int.TryParse(readAsString, out var nonNull))
						nullableInt = nonNull;
				}
			}

			// Step 5: Both objects have to be closed.
			reader.Read();
			// The first Read moves past the value, so this EndObject closes the inner object; the
			// second closes the "NI_" wrapper.
			if (reader.TokenType != JsonToken.EndObject)
				throw new FenterixCastException();

			reader.Read();
			if (reader.TokenType != JsonToken.EndObject)
				throw new FenterixCastException();

			return nullableInt;
		}

		/// <summary>
		/// Convert the nullable int value into a Json string.
		/// </summary>
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			// The double wrapper written here is the only shape ReadJson accepts, so both methods
			// must change together.
			var nullableInt = (int?) value;

			writer.WriteStartObject();
			writer.WritePropertyName("NI_");

			writer.WriteStartObject();
			writer.WritePropertyName("NullableInt");

			if (nullableInt.HasValue)
			{
				serializer.Serialize(writer, nullableInt.Value);
			}
			else
			{
				// Null is written as the string "NULL", not a JSON null, so ReadJson's null-token
				// branch never sees this converter's own output.
				serializer.Serialize(writer, "NULL");
			}

			writer.WriteEndObject();
			writer.WriteEndObject();
		}
	}
}
