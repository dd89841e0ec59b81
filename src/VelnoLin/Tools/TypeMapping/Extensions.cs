using System;
using System.Linq;
using VelnoLin.Tools.Exceptions;

namespace VelnoLin.Tools.TypeMapping
{
    /// <summary>
    /// Provides access methods for type mapping.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Tells whether this instance is a MetaObject or can be mapped.
        /// </summary>
        public static bool IsMappable(this object instance)
        {
            var metaObject = instance as MetaObject;
            // A MetaObject is tested before the general type check, so a metadata record is judged
            // by the type it describes rather than by its own type.
            if (instance is MetaObject)
                return metaObject.IsMappable();

            return instance.GetType().IsMappable();
        }

        /// <summary>
        /// Tells whether a metaobject type can be mapped, or represents something that can be mapped.
        /// This <see cref="MetaObject"/> must specify a non-null mapper and type.
        /// </summary>
        /// <param name="metaObject">Meta object.</param>
        public static bool IsMappable(this MetaObject metaObject)
        { 
            // Without a resolvable target type, the record is reported as not mappable.
            var type = metaObject.TryGetMetaObjectInstanceType();
            if (type == null)
                return false;

            return type.IsMappable();
        }

        /// <summary>
        /// Tells whether this type can be mapped with any mappers.
        /// </summary>
        private static bool IsMappable(this Type type)
        {
            // A type with no mapper counts as not mappable rather than raising an error.
            var mapper = GenericTypeMapper.TryGetMapper(type);
            if (mapper != null)
                return mapper.HasMapFor(type);
            else
                return false;
        }

        /// <summary>
        /// Returns the mapped instance of this meta object specifying the instance type for generic mappers.
        /// </summary>
        /// <remarks>If no type parameter is specified, an automatic instance type will be inferred.</remarks>
        public static T Map<T>(this MetaObject metaObject)
        {
            // The mapper decides the runtime type. If the result is not a T, the cast throws
            // InvalidCastException.
            return (T)metaObject.GetMapper().Map(metaObject);
        }

        /// <summary>
        /// Returns the mapped instance of this meta object, with no instance type hints.
        /// </summary>
        public static object Map(this MetaObject metaObject)
        {
            return metaObject.Map<object>();
        }

        /// <summary>
        /// Gets a meta object representation of the supplied object instance.
        /// </summary>
        public static MetaObject Map(this object instance)
        {
            // The instance's own type supplies the mapper. The result is cast to MetaObject, so
            // the mapper is expected to return one when mapping from an instance.
            return instance.GetInstanceMapper().Map(instance);
        }

        /// <summary>
        /// Maps this object from the given metadata.
        /// </summary>
        /// <param name="instance">Instance to map the values onto.</param>
        /// <param name="metaObject">Meta object to map from.</param>
        public static void Map(this object instance, MetaObject metaObject)
        {
            // The values are written onto the existing instance, not a new one.
            instance.GetInstanceMapper().Map(metaObject, instance);
        }

        /// <summary>
        /// Copies this instance returning a brand new object with it's value.
        /// </summary>
        public static T Copy<T>(this T instance)
        {
            // A copy is a round trip through metadata: instance to MetaObject to a new instance.
            // How deep it goes depends on what the mappers carry over.
            return instance.Map().Map<T>();
        }

        /// <summary>
        /// Copies this instance as an object.
        /// </summary>
        public static object Copy(this object instance)
        {
            return instance.Map().Map();
        }

        /// <summary>
        /// Gets a mapper to map to this mapping object type.
        /// </summary>
        private static GenericTypeMapper GetMapper(this object metaObject)
        {
            // No mapper hint is passed, so the target type comes from automatic inference over the
            // record alone.
            return ((MetaObject)metaObject).GetMetaObjectInstanceType().GetMapper();
        }

        /// <summary>
        /// Gets a mapper to map from this instance's type.
        /// </summary>
        private static GenericTypeMapper GetInstanceMapper(this object instance)
        {
            return instance.GetType().GetMapper();
        }

        /// <summary>
        /// Returns a meta-object's expected corresponding type.
        /// </summary>
        internal static Type GetMetaObjectInstanceType(this MetaObject metaObject, GenericTypeMapper mapper = null)
        {
            // Turns a failed lookup into an exception that names the record's MapIdentifier.
            var type = metaObject.TryGetMetaObjectInstanceType(mapper);
            if (type == null)
                throw new FenterixInvalidOperationException($"Could not find type {metaObject.MapIdentifier}");

            return type;
        }

        /// <summary>
        /// Tries to return a meta-object's corresponding type.
        /// </summary>
        internal static Type TryGetMetaObjectInstanceType(this MetaObject metaObject, GenericTypeMapper mapper = null)
        {
            // Lookup order is the supplied mapper first, then each type with a static mapper
            // property, taking the first non-null result, and finally StaticMapper. Reordering
            // these steps changes which type wins when several mappers recognise the same record.
            if (mapper != null)
            {
                var byMapper = mapper.TryGetMetaObjectInstanceType(metaObject);
                if (byMapper != null)
                    return byMapper;
            }

            // Automatic inference
            var byInnerInspection = GenericTypeMapper.TypesWithMapperStaticProperty.Select(GenericTypeMapper.TryGetMapper).Where(m => m != null).Select(x => x.TryGetMetaObjectInstanceType(metaObject)).FirstOrDefault(innerType => innerType != null);
            if (byInnerInspection != null)
                return byInnerInspection;

            // This is the last resort, reached only when no per-type mapper recognised the record.
            var byMapperProperty = GenericTypeMapper.StaticMapper.TryGetMetaObjectInstanceType(metaObject);
            if (byMapperProperty != null)
                return byMapperProperty;

            return null;
        }

        /// <summary>
        /// Gets the corresponding mapper for an instance type.
        /// </summary>
        private static GenericTypeMapper GetMapper(this Type type)
        {
            // Callers get an exception here instead of a null mapper.
            var mapper = GenericTypeMapper.TryGetMapper(type);
            if (mapper == null)
                throw new FenterixInvalidOperationException("No mapper property was specified.");

            return mapper;
        }
    }
}
