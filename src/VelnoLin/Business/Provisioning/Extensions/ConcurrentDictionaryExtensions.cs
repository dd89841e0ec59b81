using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace VelnoLin.Business.Provisioning.Extensions
{
    public static class ConcurrentDictionaryExtensions
    {
        /// <summary>
        /// Tries to change a value that already exists in the dictionary to a new value and invokes a callback when the modification takes place.
        /// </summary>
        /// <typeparam name="K">Type of the dictionary keys</typeparam>
        /// <typeparam name="V">>Type of the dictionary values</typeparam>
        /// <param name="dict">The dictionary instance to work at</param>
        /// <param name="key">Key of the value to change</param>
        /// <param name="value">The new value</param>
        /// <param name="onModified">Will be called when the modification takes place</param>
        public static void ChangeValue<K, V>(this ConcurrentDictionary<K, V> dict, K key, V value, Action<V> onModified)
            where V : IEquatable<V>
        {
            // The callback runs only when the stored value actually differed or the key was new.
            // Setting an equal value stores it but stays silent.
            if (TryChangeValue<K, V>(dict, key, value, EqualityComparer<V>.Default))
            {
                onModified(value);
            }
        }

        /// <summary>
        /// Tries to change a value that already exists in the dictionary to a new value and indicates whether the value was changed
        /// </summary>
        /// <typeparam name="K">Type of the dictionary keys</typeparam>
        /// <typeparam name="V">>Type of the dictionary values</typeparam>
        /// <param name="dict">The dictionary instance to work at</param>
        /// <param name="key">Key of the value to change</param>
        /// <param name="value">The new value</param>
        /// <returns>True is the value was actually changed (the old value was different)</returns>
        public static bool TryChangeValue<K, V>(this ConcurrentDictionary<K, V> dict, K key, V value)
            where V : IEquatable<V>
        {
            return TryChangeValue<K, V>(dict, key, value, EqualityComparer<V>.Default);
        }

        /// <summary>
        /// Tries to change a value that already exists in the dictionary to a new value and indicates whether the value was changed.
        /// Allows you to customize the comparer
        /// </summary>
        /// <typeparam name="K">Type of the dictionary keys</typeparam>
        /// <typeparam name="V">>Type of the dictionary values</typeparam>
        /// <param name="dict">The dictionary instance to work at</param>
        /// <param name="key">Key of the value to change</param>
        /// <param name="value">The new value</param>
        /// <returns>True is the value was actually changed (the old value was different)</returns>
        public static bool TryChangeValue<K, V>(this ConcurrentDictionary<K, V> dict, K key, V value, IEqualityComparer<V> equalityComparer)
        {
            // This local is captured by both delegates. Whichever delegate ran last decides the
            // result.
            bool changed = false;

            // The value is always stored, even when the key was missing. Under contention
            // AddOrUpdate may call a delegate more than once, so its result is reset on every
            // call.
            dict.AddOrUpdate(
                key,
                (d) =>
                {
                    // When the key was absent the value is added, and that counts as a change.
                    changed = true;
                    return value;
                },
                (d, currentValue) =>
                {
                    // A null comparer falls back to the default comparer for V. Only a difference
                    // from the value seen at this moment reports true.
                    changed = !(equalityComparer ?? EqualityComparer<V>.Default).Equals(value, currentValue);
                    return value;
                }
            );

            return changed;
        }
    }
}
