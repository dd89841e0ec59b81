/*
 * Turns an object's public properties into a query-string suffix for a given URI, formatting each
 * supported value type independently of the current culture.
 */
using System;
using System.Globalization;
using System.Linq;

namespace Evvovik.Api.AppServices.V5.Internal.ClientModule
{
    internal static class QueryStringExtensions
    {
        public static string ToQueryString(this object valueDictionary, Uri existingUri) => (IsUriWithParameters(existingUri) ? "&" : "?") + valueDictionary.GetType().GetProperties().Select(propertyInfo => propertyInfo.Name + "=" + ToString(propertyInfo.GetValue(valueDictionary))).Aggregate((curr, next) => curr + "&" + next);

        private static bool IsUriWithParameters(Uri existingUri) => existingUri?.OriginalString?.Contains("?") ?? false;

        private static string ToString(object value)
        {
            if (value == null) return string.Empty;
            if (value is string stringValue) return stringValue;
            if (value is double doubleValue) return doubleValue.ToString(CultureInfo.InvariantCulture);
            if (value is bool boolValue) return boolValue ? "true" : "false";
            if (value is Guid guidValue) return guidValue.ToString("D");
            if (value is int intValue) return intValue.ToString(CultureInfo.InvariantCulture);
            throw new ArgumentException("Unsupported query string type: " + value.GetType().Name, nameof(value));
        }
    }
}
