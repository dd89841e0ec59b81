/*
 * Reads and writes a QueryElement as a JSON object whose single QE_ property holds ValueType,
 * Value, Key and Operator, in that order. WriteJson picks a text tag for the value's runtime type.
 * ReadJson uses the tag's prefix to decide how to read Value back, then builds the element from
 * the key, value and operator. The reader walks tokens in exactly the writer's order, so any
 * reordering of these properties sends it to the failure path.
 */
using Newtonsoft.Json;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Tools.Query.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Tools.Extensions.Query.JsonConverters
{
    public class QueryElementJsonNetConverter : JsonConverter
    {
        /// <summary>
        /// Matches only QueryElement itself, not types derived from it.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(QueryElement);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.StartObject)
            {
                // Steps from the outer StartObject onto its first property name.
                reader.Read();

                if (reader.TokenType == JsonToken.PropertyName && reader.Value.Equals("QE_"))
                {
                    reader.Read();

                    if (reader.TokenType == JsonToken.StartObject)
                    {
                        reader.Read();

                        if (reader.TokenType != JsonToken.PropertyName || !reader.Value.Equals("ValueType"))
                            return reader.ReadAsString();

                        // ReadAsString returns the tag text, such as Enum followed by a type name,
                        // and the next Read moves to the Value property.
                        string valueType = reader.ReadAsString();

                        reader.Read();

                        if (reader.TokenType == JsonToken.PropertyName && reader.Value.Equals("Value"))
                        {
                            object value = null;

                            // Each check tests one tag prefix, and at most one matches, because
                            // the prefixes written by WriteJson are mutually exclusive.
                            if (valueType.StartsWith("string "))
                            {
                                reader.Read();
                                value = reader.Value;
                            }

                            // A JSON null becomes -1.
                            if (valueType.StartsWith("int32 "))
                            {
                                int? intVal = reader.ReadAsInt32();
                                value = intVal.GetValueOrDefault(-1);
                            }

                            if (valueType.StartsWith("Enum "))
                            {
                                // For a tag of Enum My.Color, removing the prefix leaves My.Color.
                                string enumTypeName = valueType.Replace("Enum ", string.Empty);
                                // Type.GetType resolves only names it can find from this context;
                                // the writer stores FullName without the assembly, so the loaded
                                // assemblies are searched when that lookup fails.
                                Type enumType = Type.GetType(enumTypeName);

                                if (enumType == null)
                                    foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                                        if ((enumType = assembly.GetType(enumTypeName)) != null)
                                            break;

                                if (enumType == null)
                                    throw new Exception(valueType);

                                // Enum.Parse accepts either a member name or its numeric text, so
                                // the value reads back whether the serializer wrote it as a string
                                // or as a number.
                                value = Enum.Parse(enumType, reader.ReadAsString());
                            }

                            if (valueType.StartsWith("Guid "))
                                value = new Guid(reader.ReadAsString());

                            // DateTime.Parse reads the text using the current culture.
                            if (valueType.StartsWith("DateTime"))
                                value = DateTime.Parse(reader.ReadAsString());

                            // An In list, as an array of its items' type.
                            if (valueType.StartsWith("Array "))
                            {
                                // Moves onto the array start so Deserialize consumes the whole
                                // array. A tag of Array System.Int32 with its trailing space
                                // becomes System.Int32 after Substring(6) and Trim, which gives
                                // int[].
                                reader.Read();
                                value = serializer.Deserialize(reader, Type.GetType(valueType.Substring(6).Trim()).MakeArrayType());
                            }

                            // A value left null rejects the element, but for a JSON null.
                            if (value == null && reader.TokenType != JsonToken.Null)
                                throw new Exception("No valid type for Fenterix QueryElementJsonNetConverter");

                            // Advances past Value to the Key property name.
                            reader.Read();

                            if (reader.TokenType == JsonToken.PropertyName && reader.Value.Equals("Key"))
                            {
                                var keyValuePair = new KeyValuePair<string, object>(reader.ReadAsString(), value);

                                reader.Read();

                                if (reader.TokenType == JsonToken.PropertyName && reader.Value.Equals("Operator"))
                                {
                                    // Like an enum value, the operator is parsed from either its
                                    // name or its number.
                                    QueryOperator queryOperator = (QueryOperator)Enum.Parse(typeof(QueryOperator), reader.ReadAsString());

                                    var element = new QueryElement(keyValuePair.Key, keyValuePair.Value, queryOperator);

                                    // Moves to the inner EndObject and then to the outer one,
                                    // which leaves the reader on this object's last token, as
                                    // Json.NET expects of a converter.
                                    reader.Read();

                                    if (reader.TokenType == JsonToken.EndObject)
                                        reader.Read();

                                    return element;
                                }
                            }
                        }
                    }
                }
            }

            // Any other layout drains the rest of the input before throwing.
            while (reader.Read())
            {
            }

            throw new Exception("Invalid cast");
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Casting throws InvalidCastException for any other type.
            var element = (QueryElement)value;

            writer.WriteStartObject();

            writer.WritePropertyName("QE_");

            writer.WriteStartObject();

            writer.WritePropertyName("ValueType");

            // Anything not matched below, including null, is tagged string, and the reader takes
            // such a value back as the raw token value.
            if (element.Value is Enum)
                serializer.Serialize(writer, $"Enum {element.Value.GetType().FullName}");

            else if (element.Value is Guid)
                serializer.Serialize(writer, "Guid ");

            else if (element.Value is DateTime)
                serializer.Serialize(writer, "DateTime ");

            else if (element.Value is int)
                serializer.Serialize(writer, "int32 ");

            else if (element.Value is object[] items)
                serializer.Serialize(writer, $"Array {items.FirstOrDefault()?.GetType().FullName ?? "System.Object"} ");

            else serializer.Serialize(writer, "string ");
            
            writer.WritePropertyName("Value");
            // Value goes through the serializer, so its settings decide how enums and dates are
            // written.
            serializer.Serialize(writer, element.Value);
            
            writer.WritePropertyName("Key");
            serializer.Serialize(writer, element.Key);

            writer.WritePropertyName("Operator");
            serializer.Serialize(writer, element.Operator);

            writer.WriteEndObject();

            writer.WriteEndObject();
        }
    }
}
