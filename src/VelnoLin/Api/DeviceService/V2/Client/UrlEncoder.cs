/*
 * Turns an object's public properties into a URL query string by reflection. ToQueryString
 * collects name/value pairs through BuildPropertiesList, which formats scalar values and recurses
 * into any other object with a dotted name prefix. It then joins the pairs after a leading
 * question mark. Only the values are URL-encoded; names go in as they stand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;

namespace VelnoLin.Api.DeviceService.V2.Client
{
    public static class UrlEncoder
    {
        public static string ToQueryString(this object url, string parameterName)
        {
            List<Tuple<string, string>> elements = new List<Tuple<string, string>>();

            BuildPropertiesList(url, parameterName, elements);

            // With no non-null properties the result is just "?". For example, parameterName
            // "filter" and a property Range holding an object whose int Min is 5 gives
            // "?filter.Range.Min=5".
            return "?" + string.Join("&", elements.Select(element => element.Item1 + "=" + HttpUtility.UrlEncode(element.Item2)));
        }

        private static void BuildPropertiesList(this object instance, object parameterName, ICollection<Tuple<string, string>> elements)
        {
            foreach (PropertyInfo methodInfo in instance.GetType().GetProperties())
            {
                var value = methodInfo.GetValue(instance);

                // A null or whitespace prefix yields bare property names, so a top-level call
                // without a parameter name gets no leading dot.
                var separator = string.IsNullOrWhiteSpace((string)parameterName) ? string.Empty : ".";
                var name = (string)parameterName + separator + methodInfo.Name;

                // Null properties are skipped, so they never appear as empty pairs.
                if (value != null)
                {
                    // String must be tested before IEnumerable, since a string is enumerable and
                    // would otherwise reach the exception.
                    if (value is string)
                    {
                        elements.Add(Tuple.Create(name, (string)value));
                    }
                    else if (value is IEnumerable)
                    {
                        throw new NotSupportedException("Arrays are not supported.");
                    }
                    else if (value is DateTime)
                    {
                        // The round-trip format keeps full precision along with the kind or
                        // offset.
                        elements.Add(Tuple.Create(name, ((DateTime)value).ToString("O")));
                    }
                    else if (value is int)
                    {
                        elements.Add(Tuple.Create(name, value.ToString()));
                    }
                    else if (value is float)
                    {
                        // Invariant culture keeps a dot as the decimal separator whatever the
                        // current culture is.
                        elements.Add(Tuple.Create(name, ((float)value).ToString(System.Globalization.CultureInfo.InvariantCulture)));
                    }
                    else if (value is double)
                    {
                        elements.Add(Tuple.Create(name, ((double)value).ToString(System.Globalization.CultureInfo.InvariantCulture)));

                    }
                    else if (value is bool)
                    {
                        elements.Add(Tuple.Create(name, (bool)value ? "true" : "false"));

                    }
                    else if (value.GetType().IsEnum)
                    {
                        elements.Add(Tuple.Create(name, Enum.GetName(value.GetType(), value)));
                    }
                    else if (value is long || value is decimal || value is Guid)
                    {
                        elements.Add(Tuple.Create(name, ((IFormattable)value).ToString(null, System.Globalization.CultureInfo.InvariantCulture)));
                    }
                    else
                    {
                        // Any other type recurses with the full dotted name as its prefix, so each
                        // level of nesting adds one segment to the name.
                        value.BuildPropertiesList(name, elements);
                    }
                }
            }
        }
    }
}
