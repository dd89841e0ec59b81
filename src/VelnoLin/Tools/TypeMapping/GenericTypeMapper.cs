#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Exceptions;
using Type = System.Type;

namespace VelnoLin.Tools.TypeMapping
{
    /// <summary>
    /// Class for handling mapping between many versions of many types
    /// </summary>
    public class GenericTypeMapper
    {
        private static readonly object _initializationLock = new object();
        private static bool _isInitialized;

        internal static readonly GenericTypeMapper StaticMapper;

        // Types whose mapper initialization method has already been run
        private static readonly List<Type> _typesWithMapperStaticProperty;

        static GenericTypeMapper()
        {
            _typesWithMapperStaticProperty = new List<Type>();
            StaticMapper = new GenericTypeMapper();
            DefaultMapsHelper.RegisterDefaultMaps();
        }

        /// <summary>
        /// This mapper
        /// </summary>
        public GenericTypeMapper()
        {
            _classMaps = new List<IGenericClassMap>();
        }

        /// <summary>
        /// The <see cref="GenericTypeMapper"/> uses static fields to discover mapped types, to fully use the capabilities
        /// of this <see cref="GenericTypeMapper"/>, such a field (property) must be defined on it.
        /// </summary>
        internal static IEnumerable<Type> TypesWithMapperStaticProperty => _typesWithMapperStaticProperty;

        /// <summary>
        /// Defines a map in the static <see cref="GenericTypeMapper"/>
        /// </summary>
        /// <param name="version">The map version</param>
        /// <param name="mapIdentifier">The map identifier, not to be mixed up with the versioned name of a class map property</param>
        /// <param name="isDefaultMigrationMap">See <see cref="UsedMap.OnlyApplyIfMigrating"/></param>
        public static IGenericClassMapBuilder<T> DefineStaticMap<T>(int version, string mapIdentifier, bool isDefaultMigrationMap = false)
        {
            return StaticMapper.DefineMap<T>(version, mapIdentifier, isDefaultMigrationMap);
        }

        /// <summary>
        /// Initializes all types that are using a <see cref="GenericTypeMapper"/> as a public static property.<br/>
        /// The <see cref="GenericTypeMapper"/> uses static fields to discover mapped types, to fully use the capabilities
        /// of this <see cref="GenericTypeMapper"/>, such a field (property) must be defined on it.
        /// </summary>
        /// <remarks>
        /// The most convenient place to call this is in the application start.
        /// </remarks>
        /// <remarks>
        /// If the static class map initialization needs to be controlled (for example to respect initialization order), use
        /// a method marked with <see cref="MapperInitializationAttribute"/>.
        /// </remarks>
        public static void InitializeTypeProbing()
        {
            lock (_initializationLock)
            {
                // The flag is set inside the lock before the hook starts, so concurrent or
                // repeated calls register the assembly hook only once.
                if (_isInitialized)
                    return;

                _isInitialized = true;

                // Handle loaded and future assemblies in a hook
                TypesLoadedHook.Start(ProbeAssembly, true, true, null);
            }
        }

        private static void ProbeAssembly(IEnumerable<Type> types)
        {
            foreach (var type in types)
            {
                InitializeTypeHierarchy(type);
            }
        }

        private readonly List<IGenericClassMap> _classMaps;

        internal static GenericTypeMapper? TryGetMapper(Type type)
        {
            // Probing is started lazily here, so lookups work even if the application never called
            // InitializeTypeProbing.
            InitializeTypeProbing();

            if (type == null)
                return null;

            // Primitives, strings and enums never get a mapper. They are stored directly.
            if (IsMappableWithoutMap(type))
                return null;

            var mapperProperty = TryGetMapperProperty(type);
            if (mapperProperty != null)
                return (GenericTypeMapper)mapperProperty.GetValue(null, null);

            // A static mapper property found anywhere in the hierarchy takes precedence over the
            // shared static mapper.
            if (StaticMapper.HasMapFor(type))
                return StaticMapper;

            return null;
        }

        private static void InitializeTypeHierarchy(Type type)
        {
            // The shared list doubles as the lock. Recursion on the same thread re-enters it,
            // because C# lock is reentrant.
            lock (_typesWithMapperStaticProperty)
            {
                if (type == null)
                    return;

                if (IsMappableWithoutMap(type))
                    return;

                // Base types are initialized first, so their maps exist before the maps of a
                // derived type are defined.
                if (type.BaseType != null)
                    InitializeTypeHierarchy(type.BaseType);

                // This check comes after the base-type recursion. An already initialized type
                // still makes sure its bases are handled, which costs little because they return
                // early too.
                if (_typesWithMapperStaticProperty.Contains(type))
                    return;

                var initializationMethod = TryGetInitializationMethod(type);
                if (initializationMethod != null)
                {
                    // A type is recorded only after its initializer has run. If the initializer
                    // throws, the type stays unrecorded and is retried on the next probe.
                    try
                    {
                        initializationMethod.Invoke(null, null);
                    }
                    catch (TargetInvocationException exception) when (exception.InnerException is TypeLoadException || exception.InnerException is System.IO.FileNotFoundException)
                    {
                        // The type holds a type of a missing assembly (WPF under Mono): it can be neither used nor mapped there.
                        return;
                    }

                    _typesWithMapperStaticProperty.Add(type);
                }
            }
        }

        private static PropertyInfo? TryGetMapperProperty(Type type)
        {
            PropertyInfo? result = null;
            while (result == null)
            {
                if (type == null)
                    return null;

                var publicProperties = type.GetProperties(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                // SingleOrDefault throws if a single class declares more than one
                // GenericTypeMapper property carrying MapperAttribute. The search then walks up
                // through the base types.
                result = publicProperties.Where(propertyInfo => propertyInfo.PropertyType == typeof(GenericTypeMapper)).SingleOrDefault(p => p.GetCustomAttributes(typeof(MapperAttribute), true).Any());

                type = type.BaseType!;
            }

            return result;
        }

        private static MethodInfo? TryGetInitializationMethod(Type type)
        {
            // An interface holds no static method (.NET Framework); listing the methods of one whose generic methods
            // are constrained to a type of a missing assembly (WPF under Mono) crashes Mono.
            if (type.IsInterface)
                return null;

            MethodInfo[] publicMethods;
            try
            {
                publicMethods = type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            }
            catch (Exception exception) when (exception is System.IO.FileNotFoundException || exception is TypeLoadException)
            {
                // Its methods name a type of a missing assembly (WPF under Mono), so none of them can run there.
                return null;
            }

            // Only a static, parameterless, void method qualifies as an initializer. More than one
            // such method on a type throws.
            return publicMethods
                .Where(IsMapperInitialization)
                .Where(methodInfo => !methodInfo.GetParameters().Any())
                .Where(methodInfo => methodInfo.ReturnType == typeof(void))
                .SingleOrDefault();
        }

        /// <summary>
        /// A method whose signature names a type of a missing assembly (WPF under Mono) cannot be read, so it is none.
        /// </summary>
        private static bool IsMapperInitialization(MethodInfo methodInfo)
        {
            try
            {
                return methodInfo.GetCustomAttributes(typeof(MapperInitializationAttribute), true).Any();
            }
            catch (Exception exception) when (exception is System.IO.FileNotFoundException || exception is TypeLoadException)
            {
                return false;
            }
        }

        /// <summary>
        /// Defines a map
        /// </summary>
        /// <param name="version">The map version</param>
        /// <param name="mapIdentifier">The map identifier, not to be mixed up with the versioned name of a class map property</param>
        /// <param name="isDefaultMigrationMap">See <see cref="UsedMap.OnlyApplyIfMigrating"/></param>
        public IGenericClassMapBuilder<T> DefineMap<T>(int version, string mapIdentifier, bool isDefaultMigrationMap = false)
        {
            // Each target type can have only one map per version. The identifier does not take
            // part in this uniqueness check.
            Assertion.IsTrue(!_classMaps.Any(genericClassMap => genericClassMap.MapIdentification.TargetType == typeof(T) && genericClassMap.MapIdentification.Version == version), "A class map with an identical version is already registered for this type.");
            Assertion.IsTrue(version > 0, "The version of a map must be greater than 0.");
            Assertion.IsTrue(!string.IsNullOrWhiteSpace(mapIdentifier), "The lookup key of a map must not be empty.");

            if (isDefaultMigrationMap)
            {
                // Only one default migration map may exist per map identifier. The migration path
                // relies on this when it selects a single default per type.
                Assertion.IsTrue(!_classMaps.Any(genericClassMap => genericClassMap.IsDefaultMigrationMap && genericClassMap.MapIdentification.FixedMapIdentifier == mapIdentifier), "A default class map for this identifier is already registered.");
            }

            var classMap = new GenericClassMap<T>(version, mapIdentifier, isDefaultMigrationMap);
            // These checks run outside the lock, so two concurrent definitions could both pass
            // them. Only the add itself is serialized.
            lock (_classMaps)
            {
                _classMaps.Add(classMap);
            }
            return classMap;
        }

        /// <summary>
        /// Verifies if this <see cref="GenericTypeMapper"/> has a map for the type
        /// </summary>
        /// <remarks>
        /// A map does not always yield successful mapping. For example, <see cref="Map(MetaObject)"/> - any kind of
        /// deserialization of a type may fail if the type itself is not supported - not even partially.
        /// </remarks>
        public bool HasMapFor(Type type)
        {
            lock (_classMaps)
            {
                // Only top-level matches count. A type covered only by inherited maps reports
                // false here.
                return _classMaps.Any(genericClassMap => genericClassMap.MapIdentification.GetMatch(type) == TypeMatch.TopLevel);
            }
        }

        /// <summary>
        /// Maps the value to a <see cref="MetaObject"/>
        /// </summary>
        public MetaObject Map(object from)
        {
            var typeOfFrom = from.GetType();
            return MapClass(from, typeOfFrom);
        }

        private MetaObject MapClass(object from, Type fromType)
        {
            // Only the latest top-level map decides the version and identifier written on the
            // record. Inherited maps are added as used maps in the loop below.
            var metaClassMapTypeMatchPair = FindMaps(fromType, true, false).FirstOrDefault();
            if (metaClassMapTypeMatchPair == null)
                throw new FenterixInvalidOperationException($"No top level class map found for type {fromType}");

            var to = new MetaObject(metaClassMapTypeMatchPair.GenericClassMap.MapIdentification.Version, metaClassMapTypeMatchPair.GenericClassMap.MapIdentification.FixedMapIdentifier);

            // FindMaps sorts by the full name of the target type and then by version, descending,
            // so the order of entries in the output is stable. Each target type contributes only
            // its latest version.
            foreach (var classMap in FindMaps(fromType).Select(genericClassMapTypeMatchPair => genericClassMapTypeMatchPair.GenericClassMap))
            {
                to.AddUsedMap(classMap.MapIdentification.FixedMapIdentifier, classMap.MapIdentification.Version);

                foreach (var propertyMap in classMap.Properties)
                    to.SetValue(propertyMap.VersionedName, classMap.MapIdentification.FixedMapIdentifier, classMap.MapIdentification.Version, MapValueToMeta(propertyMap.GenericMemberType, propertyMap.GetValue(@from)));

                foreach (var listMap in classMap.ListProperties)
                {
                    // Null elements are dropped by OfType, and the remaining elements are filtered
                    // by the list predicate before mapping. A null list itself makes the cast
                    // throw.
                    foreach (var listValue in listMap.GetValue(from).OfType<object>().Where(element => listMap.Predicate(element)))
                        to.AddElementToListProperty(listMap.VersionedName, classMap.MapIdentification.FixedMapIdentifier, classMap.MapIdentification.Version, MapValueToMeta(listValue));
                }

                foreach (var fromAction in classMap.FromActions)
                    fromAction.Invoke(from, to);
            }

            return to;
        }

        private object MapValueToMeta(object fromPropertyValue)
        {
            return MapValueToMeta(fromPropertyValue.GetType(), fromPropertyValue);
        }

        private object MapValueToMeta(Type fromPropertyType, object fromPropertyValue)
        {
            if (fromPropertyType == typeof(MetaObject))
                return fromPropertyValue;

            // A registered class map takes precedence over IMappable. Nested mapped classes become
            // MetaObjects recursively.
            if (fromPropertyValue != null && FindMaps(fromPropertyType, true, false).FirstOrDefault() != null)
                return MapClass(fromPropertyValue, fromPropertyType);

            if (fromPropertyValue != null && fromPropertyValue.IsMappable())
                return fromPropertyValue.Map();

            // Null passes through unchanged, as do primitives, strings and enums. Anything else
            // without a map or IMappable throws.
            if (fromPropertyValue == null || IsMappableWithoutMap(fromPropertyType))
                return fromPropertyValue;

            throw new FenterixInvalidOperationException($"Failed to map a property of type {fromPropertyType}, no mapping registered.");
        }

        /// <summary>
        /// Deserializes a meta object and will map the reversely link inheritances to a new instance of <see cref="T"/>.
        /// </summary>
        /// <remarks>If partial deserialization is needed, please use <see cref="Map(MetaObject, object)"/>.</remarks>
        public T Map<T>(MetaObject from)
        {
            return (T)Map(from, null);
        }

        /// <summary>
        /// Maps a meta object to instance.
        /// </summary>
        public object Map(MetaObject from)
        {
            return Map(from, null);
        }

        /// <summary>
        /// Deserializes a meta object and will reversely link inheritances.
        /// </summary>
        public object Map(MetaObject from, object to)
        {
            // When no instance is given, the target type is resolved from the record's identifier
            // through the registered maps.
            var targetType = to == null ? from.GetMetaObjectInstanceType(this) : to.GetType();

            if (to == null)
            {
                try
                {
                    // The top-level map must match the record version exactly. If that version has
                    // been removed, the record cannot be constructed.
                    var topLevelMap = FindMaps(targetType, true, false, true, from.Version).FirstOrDefault();
                    if (topLevelMap == null)
                        throw new FenterixInvalidOperationException($"Cannot deserialize type {targetType} with version {from.Version} because there was no matching top level map found.");

                    var ctorFunction = topLevelMap.GenericClassMap.CtorFunction;
                    // Activator throws MissingMethodException for a type without a parameterless
                    // constructor. That exception is wrapped below, and only for this case.
                    to = ctorFunction != null ? ctorFunction(from) : Activator.CreateInstance(targetType);
                }
                catch (MissingMethodException missingMethodException)
                {
                    throw new FenterixInvalidOperationException($"No parameterless constructor found for type {targetType}", missingMethodException);
                }
            }

            if (from.IsInheritanceMigrationCaseNecessary())
            {
                // Legacy mapping
                var hasInheritedMaps = FindMaps(targetType, false, true, true).Any();
                var mapsList = FindMaps(targetType, true, true, false).ToList();

                if (hasInheritedMaps)
                {
                    // When the target has inherited maps, each type in the hierarchy must have
                    // exactly one map flagged as default migration map. Single throws if a type
                    // has none or several of them.
                    mapsList = mapsList
                        .GroupBy(cmm => cmm.GenericClassMap.MapIdentification.TargetType)
                        .Select(g => g.Single(cmm => cmm.GenericClassMap.IsDefaultMigrationMap))
                        .ToList();
                }
                else
                {
                    // Without inherited maps, each matching type must have exactly one map whose
                    // version equals the record version. Single throws otherwise.
                    mapsList = mapsList
                        .GroupBy(cmm => cmm.GenericClassMap.MapIdentification.TargetType)
                        .Select(g => g.Single(cmm => cmm.GenericClassMap.MapIdentification.Version == from.Version))
                        .ToList();
                }

                // This fallback uses the record version through FindMaps and accepts only a single
                // map. Zero or several matches throw.
                if (mapsList.Count == 0)
                {
                    mapsList = FindMaps(targetType, true, true, true, from.Version).ToList();

                    if (mapsList.Count != 1)
                        throw new FenterixInvalidOperationException("Expected map count: exactly 1 because of special migration case. Was: " + mapsList.Count);
                }

                var mapList = mapsList.Select(tuple => tuple.GenericClassMap).ToList();

                AssertMapsWereFound(mapList, targetType);

                DeserializeProperties(from, to, mapList.SelectMany(genericClassMap => genericClassMap.Properties));
                DeserializeLists(from, to, mapList.SelectMany(genericClassMap => genericClassMap.ListProperties));
                DeserializeActions(from, to, mapList.SelectMany(genericClassMap => genericClassMap.ToActions));

                return to;
            }

            // The normal path follows the identifier and version pairs stored in the record. A
            // record written with an older map version is therefore read with that same older map,
            // not with the latest one.
            var usedMaps = from.UsedMaps.Select(um =>
            {
                // SingleOrDefault throws if two registered maps both claim the same identifier and
                // version pair.
                var classMap = _classMaps.SingleOrDefault(gcm => gcm.MapIdentification.IsIdentifierMapFor(um.MapIdentifier, um.Version));
                if (classMap == null)
                    throw new FenterixInvalidOperationException($"Could not find a class map for deserialization: {um.MapIdentifier}, V.{um.Version}");

                return classMap;
            }).ToList();

            // Assert that all expected maps were present on MetaObject
            AssertMapsWereFound(usedMaps, targetType);

            // Deserialize MetaObject
            foreach (var genericClassMap in usedMaps)
            {
                DeserializeProperties(from, to, genericClassMap.Properties);
                DeserializeLists(from, to, genericClassMap.ListProperties);
                DeserializeActions(from, to, genericClassMap.ToActions);
            }

            return to;
        }

        private static void AssertMapsWereFound(List<IGenericClassMap> classMaps, Type mappingType)
        {
            if (classMaps.Count == 0)
            {
                throw new FenterixInvalidOperationException($"No map was found for type: {mappingType}");
            }
        }

        private void DeserializeProperties(MetaObject from, object to, IEnumerable<PropertyOrFieldMapping> properties)
        {
            foreach (var mapProperty in properties)
            {
                var property = @from.Properties.FirstOrDefault(property => property.Name == mapProperty.VersionedName);

                // A stored property is required unless the map supplies a value override. The
                // override is used even when the stored value exists.
                if (property == null && mapProperty.GetValueOverride == null)
                    throw new FenterixInvalidOperationException($"Property was in MetaObject, but was not present in the current instance: {mapProperty.VersionedName}");

                if (mapProperty.CanSet())
                {
                    var toValue = mapProperty.GetValueOverride != null
                        ? mapProperty.GetValueOverride(from)
                        : MapValueFromMeta(mapProperty.GenericMemberType, property!.Values.FirstOrDefault());

                    mapProperty.SetValue(to, toValue);
                }
            }
        }

        private void DeserializeLists(MetaObject from, object to, IEnumerable<PropertyListMapping> lists)
        {
            foreach (var mapList in lists)
            {
                // BeforeAddAction always runs, even when the record has no value for this list, so
                // it can clear or prepare the collection.
                mapList.BeforeAddAction.Invoke(to);
                var property = from.Properties.FirstOrDefault(property => property.Name == mapList.VersionedName);

                if (property != null)
                {
                    var toValue = property.Values.Select(MapValueFromMeta).ToList();
                    mapList.SetValue(to, toValue);
                }
            }
        }

        private static void DeserializeActions(object from, object to, IEnumerable<Action<MetaObject, object>> actions)
        {
            foreach (var toClassDeserializationAction in actions)
                toClassDeserializationAction((MetaObject)from, to);
        }

        private object MapValueFromMeta(object propertyValue)
        {
            // A nested MetaObject is resolved to its instance type through this mapper. If no map
            // matches, the type is null, and the null-type branch below hands it to IMappable.
            var propertyValueType = (propertyValue is MetaObject metaObject) 
                ? metaObject.TryGetMetaObjectInstanceType(this) 
                : propertyValue.GetType();

            return MapValueFromMeta(propertyValueType, propertyValue);
        }

        /// <returns>The deserialized object. If <paramref name="propertyValue"/> is not a class, <paramref name="propertyValue"/> is returned.</returns>
        private object MapValueFromMeta(Type propertyType, object propertyValue)
        {
            if (propertyType == typeof(MetaObject))
                return propertyValue;

            MetaObject metaObject = propertyValue as MetaObject;

            int? metaObjectVersion;
            if (metaObject != null)
                metaObjectVersion = metaObject.Version;
            else
                metaObjectVersion = null;

            GenericClassMapTypeMatchPair genericClassMapTypeMatchPair;
            // A type resolved from a MetaObject only matches maps of the nested record's own
            // version. A missing version falls through to IMappable.
            if (propertyType != null)
                genericClassMapTypeMatchPair = FindMaps(propertyType, true, true, true, metaObjectVersion).FirstOrDefault();
            else if (propertyValue is MetaObject)
                genericClassMapTypeMatchPair = null;
            else
                genericClassMapTypeMatchPair = FindMaps(propertyValue.GetType()).FirstOrDefault();

            // The recursive Map call re-resolves the type from the record itself. A null value
            // skips it and is passed through below.
            if (genericClassMapTypeMatchPair != null && propertyValue != null)
                return Map((MetaObject)propertyValue);

            // Class mapping to instance failed, either go by IMappable now, or throw exception

            if (metaObject != null)
                return metaObject.IsMappable() ? metaObject.Map() : throw new FenterixInvalidOperationException("MetaObject is not mappable: " + metaObject);

            // This null check comes after the MetaObject checks. A null value with a null type
            // would already have thrown in FindMaps through GetType.
            if (propertyValue == null)
                return propertyValue;

            if (IsMappableWithoutMap(propertyValue.GetType()))
                return propertyValue;

            throw new FenterixInvalidOperationException($"Cannot map value from meta. TargetType: {propertyType} - Value: {propertyValue}");
        }

        private static bool IsMappableWithoutMap(Type type)
        {
            // Primitives, strings and enums are stored as they are and never need a class map.
            // Decimal and DateTime are not primitive, so they still need one.
            return type.IsPrimitive || type == typeof(string) || type.IsEnum;
        }

        private IEnumerable<GenericClassMapTypeMatchPair> FindMaps(Type fromType, bool includeTopLevel = true, bool includeInherited = true, bool onlyIncludeLatestOrSpecificVersion = true, int? specificVersion = null)
        {
            lock (_classMaps)
            {
                var genericClassMapTypeMatchPairs = _classMaps
                    .Select(genericClassMap => new GenericClassMapTypeMatchPair(genericClassMap, genericClassMap.MapIdentification.GetMatch(fromType)))
                    .Where(genericClassMapTypeMatchPair => genericClassMapTypeMatchPair.TypeMatch != TypeMatch.None)
                    .Where(genericClassMapTypeMatchPair => includeTopLevel || genericClassMapTypeMatchPair.TypeMatch != TypeMatch.TopLevel)
                    .Where(genericClassMapTypeMatchPair => includeInherited || genericClassMapTypeMatchPair.TypeMatch != TypeMatch.Inherited)
                    .ToList();

                if (onlyIncludeLatestOrSpecificVersion)
                {
                    // With no specific version, only the highest version per target type is
                    // returned. With a specific version, every matching type at exactly that
                    // version is returned.
                    return specificVersion == null 
                        ? genericClassMapTypeMatchPairs
                            .GroupBy(genericClassMapTypeMatchPair => genericClassMapTypeMatchPair.GenericClassMap.MapIdentification.TargetType)
                            .Select(group => group.OrderByDescending(genericClassMapTypeMatchPair => genericClassMapTypeMatchPair.GenericClassMap.MapIdentification.Version).First())
                            .ToList()
                        : genericClassMapTypeMatchPairs.Where(genericClassMapTypeMatchPair => genericClassMapTypeMatchPair.GenericClassMap.MapIdentification.Version == specificVersion).ToList();
                }
                else
                {
                    return genericClassMapTypeMatchPairs
                        .OrderBy(genericClassMapTypeMatchPair => genericClassMapTypeMatchPair.GenericClassMap.MapIdentification.TargetType.FullName)
                        .ThenByDescending(genericClassMapTypeMatchPair => genericClassMapTypeMatchPair.GenericClassMap.MapIdentification.Version)
                        .ToList();
                }
            }
        }

        internal Type? TryGetMetaObjectInstanceType(MetaObject metaObject)
        {
            // FirstOrDefault returns the earliest registered map whose identifier matches, and
            // this read does not take the lock.
            var map = _classMaps.FirstOrDefault(classMap => classMap.MapIdentification.IsIdentifierMapFor(metaObject));

            if (map != null)
                return map.MapIdentification.TargetType;

            return null;
        }
    }
}
