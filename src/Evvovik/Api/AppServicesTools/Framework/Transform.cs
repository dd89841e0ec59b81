using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Web.Http;

namespace Evvovik.Api.AppServicesTools.Framework
{
    /// <summary>
    /// Reads the text parameters of a request into typed values. Each step either holds its value or
    /// names the parameter that failed; steps chain with LINQ (<c>from .. in .. select</c>), and the first
    /// failure stops the chain. Reading <see cref="Transformed{T}.Value"/> of a failed chain throws a
    /// 400 response whose message is the name of the failing parameter.
    /// </summary>
    public static class Transform
    {
        public static Transformed<int> ToInt(this string value, string name, int? defaultValue = null)
        {
            if (string.IsNullOrWhiteSpace(value) && defaultValue.HasValue)
                return Transformed<int>.Of(defaultValue.Value, name);
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var result)
                ? Transformed<int>.Of(result, name) : Transformed<int>.Fail(name);
        }

        public static Transformed<long> ToLong(this string value, string name)
        {
            return long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var result)
                ? Transformed<long>.Of(result, name) : Transformed<long>.Fail(name);
        }

        public static Transformed<Guid> ToGuid(this string value, string name)
        {
            return Guid.TryParse(value, out var result) ? Transformed<Guid>.Of(result, name) : Transformed<Guid>.Fail(name);
        }

        /// <summary>
        /// A missing value gives the default; otherwise the name of a member, in any case.
        /// </summary>
        public static Transformed<TEnum> ToEnum<TEnum>(this string value, string name, TEnum defaultValue) where TEnum : struct
        {
            if (string.IsNullOrWhiteSpace(value))
                return Transformed<TEnum>.Of(defaultValue, name);
            return Enum.GetNames(typeof(TEnum)).Any(it => string.Equals(it, value.Trim(), StringComparison.OrdinalIgnoreCase))
                ? Transformed<TEnum>.Of((TEnum) Enum.Parse(typeof(TEnum), value.Trim(), true), name) : Transformed<TEnum>.Fail(name);
        }

        /// <summary>
        /// A missing search text stays null; a given one is trimmed.
        /// </summary>
        public static Transformed<string> ToSearchString(this string value, string name)
        {
            return Transformed<string>.Of(string.IsNullOrWhiteSpace(value) ? null : value.Trim(), name);
        }

        public static Transformed<DateTime?> ToDateOptional(this string value, string name)
        {
            if (string.IsNullOrWhiteSpace(value))
                return Transformed<DateTime?>.Of(null, name);
            return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var result)
                ? Transformed<DateTime?>.Of(result, name) : Transformed<DateTime?>.Fail(name);
        }

        /// <summary>
        /// The second item of the mapping whose first item is the value (a missing value matches a null first
        /// item); a value that no mapping names fails.
        /// </summary>
        public static Transformed<string> ToMappedValues(this string value, string name, params Tuple<string, string>[] mappings)
        {
            var key = string.IsNullOrWhiteSpace(value) ? null : value.Trim();
            var mapping = mappings.FirstOrDefault(it => string.Equals(it.Item1, key, StringComparison.OrdinalIgnoreCase));
            return mapping != null ? Transformed<string>.Of(mapping.Item2, name) : Transformed<string>.Fail(name);
        }

        public static Transformed<int> InRange(this Transformed<int> that, int min, int max)
        {
            return that.SelectMany(it => it >= min && it <= max ? Transformed<int>.Of(it, that.Name) : Transformed<int>.Fail(that.Name));
        }
    }

    /// <summary>
    /// A parameter read by <see cref="Transform"/>: its value, or the name of the parameter that failed.
    /// </summary>
    public sealed class Transformed<T>
    {
        private readonly T _value;

        private Transformed(T value, string name, bool failed)
        {
            _value = value;
            Name = name;
            Failed = failed;
        }

        internal static Transformed<T> Of(T value, string name) => new Transformed<T>(value, name, false);

        internal static Transformed<T> Fail(string name) => new Transformed<T>(default(T), name, true);

        /// <summary>
        /// The name of the parameter read last, or of the one that failed.
        /// </summary>
        public string Name { get; }

        public bool Failed { get; }

        public T Value
        {
            get
            {
                if (Failed)
                    throw new HttpResponseException(HttpExtensions.ErrorResponse(HttpStatusCode.BadRequest, Name));
                return _value;
            }
        }

        public Transformed<TResult> Select<TResult>(Func<T, TResult> selector)
        {
            return Failed ? Transformed<TResult>.Fail(Name) : Transformed<TResult>.Of(selector(_value), Name);
        }

        public Transformed<TResult> SelectMany<TResult>(Func<T, Transformed<TResult>> selector)
        {
            return Failed ? Transformed<TResult>.Fail(Name) : selector(_value);
        }

        public Transformed<TResult> SelectMany<TNext, TResult>(Func<T, Transformed<TNext>> selector, Func<T, TNext, TResult> resultSelector)
        {
            return SelectMany(value => selector(value).Select(next => resultSelector(value, next)));
        }
    }
}
