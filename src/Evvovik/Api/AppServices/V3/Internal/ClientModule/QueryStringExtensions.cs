/*
 * Builds a query-string fragment from the public properties of any object, to be appended to an
 * existing URI. The separator is "?" or "&", depending on whether the URI already has a "?". Each
 * value is formatted by a small type switch, and that switch rejects any type it does not list.
 */
namespace Evvovik.Api.AppServices.V3.Internal.ClientModule
{
    using System;
    using System.Globalization;
    using System.Linq;

    internal static class QueryStringExtensions
    {
        public static string ToQueryString(this object valueDictionary, Uri existingUri)
        {
            var separator = IsUriWithParameters(existingUri) ? "&" : "?";

            // Each property becomes name=value, and the pairs are joined with "&". For { id = 5,
            // flag = true } and a URI without "?", the result is "?id=5&flag=true". An object with
            // no public properties makes Aggregate throw InvalidOperationException.
            return separator + valueDictionary.GetType()
                                              .GetProperties()
                                              .Select(propertyInfo => propertyInfo.Name + "=" + QueryStringExtensions.ToString(propertyInfo.GetValue(valueDictionary)))
                                              .Aggregate((curr, next) => curr + "&" + next);
        }

        private static bool IsUriWithParameters(Uri existingUri)
        {
            // A null URI, or one without "?", counts as having no parameters, so "?" is used.
            return existingUri?.OriginalString?.Contains("?") ?? false;
        }

        private static string ToString(object value)
        {
            // A null property value gives an empty value, as in "name=".
            if (value == null)
            {
                return string.Empty;
            }

            if (value is string)
            {
                return (string)value;
            }

            if (value is double)
            {
                return ((double)value).ToString(CultureInfo.InvariantCulture);
            }

            if (value is bool)
            {
                return ((bool)value) ? "true" : "false";
            }

            if (value is Guid)
            {
                return ((Guid)value).ToString("D");
            }

            if (value is int)
            {
                return ((int)value).ToString(CultureInfo.InvariantCulture);
            }

            // Any type not handled above, such as long or DateTime, ends the whole conversion with
            // this exception.
            throw new ArgumentException("Unsupported query string type: " + value.GetType().Name, nameof(value));
        }
    }
}
