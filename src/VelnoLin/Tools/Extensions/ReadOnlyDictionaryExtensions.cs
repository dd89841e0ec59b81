/*
 * Returns the value stored for a key, or null when the key is absent. The class constraint on
 * TValue is what allows null as the missing-key result.
 */
using System.Collections.Generic;

namespace VelnoLin.Tools.Extensions
{
    public static class ReadOnlyDictionaryExtensions
    {
        public static TValue TryGetNullableValue<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> readOnlyDictionary, TKey key) where TValue : class
        {
            if (!readOnlyDictionary.TryGetValue(key, out TValue value))
                return null;

            return value;
        }
    }
}
