using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;

namespace VelnoLin.Business.Model.ExternalMetaData.Metaprogramming
{
    /// <summary>
    /// Extension methods used for metaprogramming or similar context.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Builds the list of <see cref="MetaProperty"/>s for a target and all its properties.
        /// </summary>
        /// <param name="targetType">The target type.</param>
        /// <param name="target">The target object.</param>
        /// <param name="pathPrefix">The path prefix where nested properties are concerned.</param>
        /// <typeparam name="TFilter">The filter type - used to filter for matching MetaProperties e.g. SerilazableStreams</typeparam>
        public static IEnumerable<MetaProperty> BuildMetaProperties<TFilter>(this Type targetType, object target, string pathPrefix)
        {
            // Only public instance properties returned by GetProperties are visited, and their
            // results are flattened in reflection order.
            return targetType.GetProperties().SelectMany(propertyInfo => propertyInfo.BuildMetaProperties<TFilter>(target, pathPrefix));
        }

        /// <summary>
        /// Builds the MetaProperties for a propertyInfo recursively.
        /// </summary>
        /// <param name="propertyInfo">The property information.</param>
        /// <param name="target">The target.</param>
        /// <param name="pathPrefix">The path prefix.</param>
        /// <typeparam name="TFilter">The filter type - used to filter for matching MetaProperties e.g. SerilazableStreams</typeparam>
        /// <returns>A list of all MetaProperties that match the filter. Prefixed with the pathPrefix</returns>
        public static IEnumerable<MetaProperty> BuildMetaProperties<TFilter>(this PropertyInfo propertyInfo, object target,
            string pathPrefix)
        {
            // The value is read before any type check, so every visited property's getter runs
            // even when the property is later skipped.
            object value = propertyInfo.GetValue(target, new object[0]);

            // A property of the filter type, or any sequence of it, yields one MetaProperty that
            // represents the whole property and is not expanded further.
            if(propertyInfo.PropertyType == typeof(TFilter) || typeof(IEnumerable<TFilter>).IsAssignableFrom(propertyInfo.PropertyType))
            {
                return new[] {MetaProperty.FromPropertyInfo(propertyInfo, target, pathPrefix)};
            }

            // A null collection or nested object yields no entries.
            if (value == null)
            {
                return new MetaProperty[0];
            }
            
            // A generic enumerable is expanded only when its first generic argument carries
            // ContainsSerializableStreamsAttribute.
            if (propertyInfo.PropertyType.IsGenericType && typeof(IEnumerable).IsAssignableFrom(propertyInfo.PropertyType))
            {
                Type elementType = propertyInfo.PropertyType.GetGenericArguments()[0];

                if (!elementType.HasAttribute(typeof(ContainsSerializableStreamsAttribute)))
                {
                    return new MetaProperty[0];
                }
                
                // Expansion is deferred until the result is enumerated.
                return ((IEnumerable) value).Cast<object>().SelectMany((genericProperty, i) =>
                {
                    // The element index goes into the path, e.g. prefix "A." with property Items
                    // at index 1 gives "A.Items[1].".
                    string nextPath = pathPrefix + propertyInfo.Name + "[" + i + "].";
                    return elementType.BuildMetaProperties<TFilter>(genericProperty, nextPath);
                });
            }

            // Nested objects are entered only when their declared type has the attribute, which
            // bounds the recursion.
            if (!propertyInfo.PropertyType.HasAttribute(typeof(ContainsSerializableStreamsAttribute)))
            {
                return new MetaProperty[0];
            }

            return propertyInfo.PropertyType.BuildMetaProperties<TFilter>(value, pathPrefix + propertyInfo.Name + ".");
        }

        /// <summary>
        /// Determines whether the targetType has the the attribute.
        /// </summary>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="attributeType">Type of the attribute.</param>
        /// <returns>
        ///   <c>true</c> if the specified target type has the attribute; otherwise, <c>false</c>.
        /// </returns>
        private static bool HasAttribute(this Type targetType, Type attributeType)
        {
            // Passing inherit false means an attribute declared only on a base type does not
            // count.
            return targetType.GetCustomAttributes(attributeType, false).Any();
        }
    }
}
