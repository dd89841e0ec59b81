/*
 * Turns an object's public properties into a URL query string, walking nested objects recursively
 * and joining names with dots. Primitive values are formatted in fixed, mostly culture-invariant
 * forms, null properties are left out, and collections other than strings are rejected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Web;

namespace Evvovik.Api.Common.Client
{
    public static class UrlEncoder
    {
        /// <summary>
        /// The result always starts with "?", so an object with no non-null properties yields just
        /// "?". Values are URL-encoded (a space becomes "+"), but names are not.
        /// </summary>
        public static string ToQueryString(this object urlEncodedParams, string parameterName)
        {
            var elements = new List<Tuple<string, string>>();
            BuildPropertiesList(urlEncodedParams, parameterName, elements);
            return "?" + string.Join("&", elements.Select(paramPair => paramPair.Item1 + "=" + HttpUtility.UrlEncode(paramPair.Item2)));
        }

        /// <summary>
        /// Appends name/value pairs to the shared list in reflection order. For example, prefix "q"
        /// with a property Filter holding Name = "a" gives the pair "q.Filter.Name", "a".
        /// </summary>
        private static void BuildPropertiesList(this object urlEncodedParams, string parameterName, ICollection<Tuple<string, string>> elements)
        {
            var properties = urlEncodedParams.GetType().GetProperties();
            foreach (var property in properties)
            {
                var propertyValue = property.GetValue(urlEncodedParams);
                // A null or whitespace prefix produces no leading dot, so top-level keys are the
                // plain property names.
                var dotIfNotEmpty = string.IsNullOrWhiteSpace(parameterName) ? string.Empty : ".";
                var newParameterName = parameterName + dotIfNotEmpty + property.Name;

                // Skipping nulls lets callers leave optional filters unset without sending empty
                // keys.
                if (propertyValue == null)
                {
                    continue;
                }
                
                // Strings must be caught before the IEnumerable check, since a string is itself
                // enumerable.
                if (propertyValue is string)
                {
                    elements.Add(Tuple.Create(newParameterName, (string)propertyValue));
                    continue;
                }

                // Any other collection stops the whole encoding with NotSupportedException.
                if (propertyValue is IEnumerable)
                {
                    throw new NotSupportedException("Arrays are not supported.");
                }

                if (propertyValue is DateTime)
                {
                    // Round-trip "O" format keeps the full precision and the kind or offset of the
                    // value.
                    elements.Add(Tuple.Create(newParameterName, ((DateTime)propertyValue).ToString("O")));
                    continue;
                }

                if (propertyValue is int)
                {
                    elements.Add(Tuple.Create(newParameterName, propertyValue.ToString()));
                    continue;
                }
                
                if (propertyValue is float)
                {
                    // Invariant culture keeps "." as the decimal separator whatever the thread
                    // culture is.
                    elements.Add(Tuple.Create(newParameterName, ((float)propertyValue).ToString(CultureInfo.InvariantCulture)));
                    continue;
                }

                if (propertyValue is double)
                {
                    elements.Add(Tuple.Create(newParameterName, ((double)propertyValue).ToString(CultureInfo.InvariantCulture)));
                    continue;
                }

                if (propertyValue is bool)
                {
                    elements.Add(Tuple.Create(newParameterName, (bool)propertyValue ? "true" : "false"));
                    continue;
                }

                // Enums are sent by their member name, not by their numeric value.
                if (propertyValue.GetType().IsEnum)
                {
                    elements.Add(Tuple.Create(newParameterName, Enum.GetName(propertyValue.GetType(), propertyValue)));
                    continue;
                }

                if (propertyValue is long || propertyValue is decimal || propertyValue is Guid)
                {
                    elements.Add(Tuple.Create(newParameterName, ((IFormattable)propertyValue).ToString(null, CultureInfo.InvariantCulture)));
                    continue;
                }

                // Any unmatched type is treated as a nested object, and its own properties are
                // added under the extended dotted name.
                BuildPropertiesList(propertyValue, newParameterName, elements);
            }
        }
    }
}
