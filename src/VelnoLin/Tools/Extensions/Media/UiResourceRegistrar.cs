/*
 * Stores description sets under a key made of the generic type argument and a string. The same
 * string can therefore hold one entry per type. Lookups match the exact type given, not base or
 * derived types.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Tools.Extensions.Media
{
    public class UiResourceRegistrar : IUiResourceRegistrar
    {
        private readonly Dictionary<Tuple<Type, string>, UiDescriptionSet> _hash;

        public void Register<T>(string key, T resourceKey) where T : UiDescriptionSet
        {
            // Indexer assignment replaces any earlier entry with the same type and key instead of
            // throwing.
            _hash[new Tuple<Type, string>(typeof(T), key)] = resourceKey;
        }

        public bool IsUiDescriptionSetRegisteredForKey<T>(string key) where T: UiDescriptionSet
        {
            // Depends on the lookup returning null when nothing matches.
            return GetUiDescriptionSet<T>(key) != null;
        }

        public T GetUiDescriptionSet<T>(string key) where T: UiDescriptionSet
        {
            var tupleKey = new Tuple<Type, string>(typeof(T), key);

            return _hash.Where(keyValuePair => keyValuePair.Key.Equals(tupleKey)).Select(keyValuePair => keyValuePair.Value).OfType<T>().FirstOrDefault();
        }

        public UiResourceRegistrar()
        {
            _hash = new Dictionary<Tuple<Type, string>, UiDescriptionSet>();
        }
    }
}
