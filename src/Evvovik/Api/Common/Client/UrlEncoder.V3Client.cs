/*
 * Turns an object's public properties into a URL query string, recursing into nested objects and
 * joining names with dots. Strings, numbers, booleans, enums, DateTime, decimal and Guid become
 * leaf values. Null properties are skipped, and collections other than strings are refused.
 */
namespace Evvovik.Api.Common.Client {
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Web;

    public static class UrlEncoder {
        /// <summary>
        /// Values are URL-encoded but keys are not. The result always starts with "?", so an object
        /// without non-null properties yields just "?". For example, parameterName "f" and { Name =
        /// "a b" } give ?f.Name=a+b.
        /// </summary>
        public static string ToQueryString(this object url, string parameterName) {
            var flatParams = new List<UrlParameter>();
            BuildPropertiesList(url, parameterName, flatParams);

            return "?" + string.Join("&", flatParams.Select(element => element.Key + "=" + HttpUtility.UrlEncode(element.Value)));
        }

        private static void BuildPropertiesList(this object instance, string parameterName, ICollection<UrlParameter> elements) {
            foreach (var propInfo in instance.GetType()
                                             .GetProperties()) {
                var value = propInfo.GetValue(instance);
                // Top-level properties get no prefix when parameterName is null or blank, so
                // nested names read Outer.Inner rather than .Outer.Inner.
                var periodSeparator = string.IsNullOrWhiteSpace(parameterName) ? string.Empty : ".";

                var paramName = parameterName + periodSeparator + propInfo.Name;

                if (value != null) {
                    // String must be tested before IEnumerable, since a string is itself
                    // enumerable and would otherwise be refused.
                    if (value is string) {
                        elements.Add(new UrlParameter(paramName, (string) value));
                    }
                    else if (value is System.Collections.IEnumerable) {
                        throw new NotSupportedException("Arrays are not supported.");
                    }
                    else if (value is DateTime)
                        elements.Add(new UrlParameter(paramName, ((DateTime) value).ToString("O")));
                    else if (value is int) {
                        elements.Add(new UrlParameter(paramName, value.ToString()));
                    }
                    else if (value is float) {
                        // Floating-point and other numbers use the invariant culture, so the
                        // decimal separator is a period whatever the current culture is.
                        elements.Add(new UrlParameter(paramName, ((float) value).ToString(CultureInfo.InvariantCulture)));
                    }
                    else if (value is double) {
                        elements.Add(new UrlParameter(paramName, ((double) value).ToString(CultureInfo.InvariantCulture)));
                    }
                    else if (value is bool) {
                        elements.Add(new UrlParameter(paramName, (bool) value ? "true" : "false"));
                    }
                    else if (value.GetType()
                                  .IsEnum) {
                        elements.Add(new UrlParameter(paramName, Enum.GetName(value.GetType(), value)));
                    }
                    else if (value.GetType().IsPrimitive || value is decimal || value is Guid) {
                        elements.Add(new UrlParameter(paramName, Convert.ToString(value, CultureInfo.InvariantCulture)));
                    }
                    else {
                        // Any other type is treated as a nested object and flattened with the
                        // current name as prefix, e.g. Range.Min.
                        BuildPropertiesList(value, paramName, elements);
                    }
                }
            }
        }

        private class UrlParameter {
            internal UrlParameter(string _key, string _value) {
                Key = _key;
                Value = _value;
            }

            internal string Key { get; }

            internal string Value { get; }
        }
    }
}
