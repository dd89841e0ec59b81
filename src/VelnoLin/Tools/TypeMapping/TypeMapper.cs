/*
 * Keeps a list of class maps, each linking a source type to a target type, and uses reflection to
 * copy objects along them. Each public Map overload works out the source and target types, from
 * runtime types or generic arguments, and passes them to the private Map. That method collects
 * every compatible map, builds the target if none was given, copies each property pair, recursing
 * into nested values that have their own map, and then runs the maps' actions. Maps must be
 * defined with DefineMap before any Map call, and definition order decides which one is preferred.
 */
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VelnoLin.Tools.TypeMapping
{
    public class TypeMapper
    {
        /// <summary>
        /// Order of registration matters, because the FirstOrDefault lookups below pick the
        /// earliest of several equal candidates.
        /// </summary>
        private readonly List<ClassMapBase> _classMaps;

        public TypeMapper()
        {
            _classMaps = new List<ClassMapBase>();
        }

        /// <summary>
        /// Define a mapping between two types.
        /// </summary>
        public ClassMap<TFtom, TTo> DefineMap<TFtom, TTo>()
        {
            var mapping = new ClassMap<TFtom, TTo>(this);
            _classMaps.Add(mapping);

            return mapping;
        }

        /// <summary>
        /// Define a mapping between two types.
        /// </summary>
        public ClassMap<T, T> DefineMap<T>()
        {
            return DefineMap<T, T>();
        }

        /// <summary>
        /// Map an object to a new object.
        /// </summary>
        public T2 Map<T1, T2>(T1 from, T2 to = default(T2))
        {
            // A supplied target's runtime type overrides T2, so a derived instance picks up maps
            // for its own type. from must be non-null, since GetType is called on it.
            var resultTypeTo = to == null ? typeof(T2) : to.GetType();
            return (T2)Map(from, from.GetType(), resultTypeTo, to);
        }

        /// <summary>
        /// Map an object to a new object.
        /// </summary>
        public T Map<T>(object from)
        {
            return (T)Map(from, from.GetType(), typeof(T), null);
        }

        /// <summary>
        /// Map an object on top of an existing object.
        /// </summary>
        public object Map(object from, object to)
        {
            // Both types come from the runtime instances, and to is filled in place and returned.
            return Map(from, from.GetType(), to.GetType(), to);
        }

        /// <summary>
        /// Map an object to a new object.
        /// </summary>
        public object Map(object from)
        {
            var fromType = from.GetType();
            // An exact source-type match wins over one whose source type is a base type.
            var defaultMap = _classMaps.FirstOrDefault(mapping => mapping.Type1 == fromType);

            // With maps Animal→X and Dog→Y, a Dog uses Dog→Y. A Cat deriving from Animal falls
            // back to Animal→X, and its target type is X.
            if (defaultMap == null)
                defaultMap = _classMaps.FirstOrDefault(mapping => mapping.Type1.IsAssignableFrom(fromType));

            if (defaultMap == null)
                throw new FenterixInvalidOperationException("No class map found.");

            return Map(from, fromType, defaultMap.Type2, null);
        }

        private object Map(object from, Type fromType, Type toType, object to)
        {
            // The matches are materialized because the list is read several times below.
            var applicableMaps = GetMatchingMaps(fromType, toType).ToList();

            if (!applicableMaps.Any())
                throw new FenterixInvalidOperationException("No class map found.");

            // The exact-type map, when present, is first, so its constructor function builds the
            // target from the source.
            if (to == null)
                to = applicableMaps.First().CtorFunction((from));

            // Property pairs from all matching maps are combined. A pair listed by several maps is
            // written once per listing, and the last write wins.
            var internalMaps = applicableMaps
                .SelectMany(x => x.Properties)
                .ToList();

            foreach (var (getter, setter) in internalMaps)
            {
                var setMethod = setter.GetPropertySetter();
                // A missing setter aborts the whole mapping, even if earlier properties were
                // already written.
                if (setMethod == null)
                    throw new FenterixInvalidOperationException("No setter was specified for property: " + setter);
                object propertyValueFrom = getter.GetValue(from, null);
                // Nested maps are looked up by the declared property types, not by the value's
                // runtime type. With a map, a fresh nested target is built. Without one, the value
                // is assigned as-is, so reference-type values are shared.
                var internalMap = GetMatchingMaps(getter.PropertyType, setter.PropertyType).FirstOrDefault();
                if (internalMap != null && propertyValueFrom != null)
                {
                    // A null nested value skips Map and is assigned as null.
                    object propertyValueTo = Map(propertyValueFrom, getter.PropertyType, setter.PropertyType, null);
                    setMethod.Invoke(to, new[] { propertyValueTo });
                }
                else
                {
                    setMethod.Invoke(to, new[] { propertyValueFrom });
                }
            }

            // Actions run only after every property is set, so they see the populated target.
            applicableMaps
                .SelectMany(x => x.Actions)
                .ForEach(action => action(from, to));
            return to;
        }

        private IEnumerable<ClassMapBase> GetMatchingMaps(Type fromType, Type toType)
        {
            var defaultClassMap =
                _classMaps.FirstOrDefault(
                    mapping => mapping.Type1 == fromType && mapping.Type2 == toType);

            // For (A, B), where A derives from Base, maps A→B and Base→B both match. The exact A→B
            // is excluded here so it is not listed twice.
            var applicableMaps = _classMaps
                .Where(
                    mapping =>
                        mapping.Type2.IsAssignableFrom(toType)
                        && mapping.Type1.IsAssignableFrom(fromType)
                        && mapping != defaultClassMap)
                .ToList();
            // The exact match goes first, and other compatible maps follow in registration order.
            if (defaultClassMap != null)
                return new[] { defaultClassMap }.Concat(applicableMaps).ToList();

            return applicableMaps;
        }
    }
}
