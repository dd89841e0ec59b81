/*
 * Holds a versioned, map-identified set of named properties, each with a list of values, plus a
 * record of which map and version pairs wrote to it, with each pair kept once. SetValue replaces
 * any property of the same name with a single value, while AddElementToListProperty creates the
 * property once and then appends to it. Every write first registers its declaring map through
 * AddUsedMap. GetValue expects at most one value and converts it through TryMapOrReturnValue,
 * which passes nested MetaObjects to a mapper. GetList returns the stored values as they are.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Exceptions;

namespace VelnoLin.Tools.TypeMapping
{
    [System.Xml.Serialization.XmlInclude(typeof(MetaProperty))]
    public class MetaObject
    {
        private string _mapIdentifier;
        private int _version;
        private int _metaObjectVersion;
        private List<MetaProperty> _properties;
        private List<UsedMap> _usedMaps;

        /// <summary>
        /// Sets MetaObjectVersion to 0, which IsInheritanceMigrationCaseNecessary reports as true.
        /// XmlSerializer builds objects through this constructor, so a serialized form without a
        /// MetaObjectVersion element keeps that 0.
        /// </summary>
        public MetaObject()
            : this(1, string.Empty, 0)
        { }

        /// <summary>
        /// Sets MetaObjectVersion to 1, so objects built this way do not report the migration case.
        /// </summary>
        public MetaObject(int version, string mapIdentifier)
            : this(version, mapIdentifier, 1)
        { }
        
        private MetaObject(int version, string mapIdentifier, int metaObjectVersion)
        {
            MapIdentifier = mapIdentifier;
            Version = version;
            MetaObjectVersion = metaObjectVersion;
            this.Properties = new List<MetaProperty>();
            this.UsedMaps = new List<UsedMap>();
        }

        /// <summary>
        /// Serializes to and from an XML element named InstanceType rather than the property name.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("InstanceType")]
        public string MapIdentifier
        {
            get => _mapIdentifier;
            set => _mapIdentifier = value;
        }

        public int Version
        {
            get => _version;
            set => _version = value;
        }

        public int MetaObjectVersion
        {
            get => _metaObjectVersion;
            set => _metaObjectVersion = value;
        }
        
        public List<MetaProperty> Properties
        {
            get => _properties;
            set => _properties = value;
        }

        public List<UsedMap> UsedMaps
        {
            get => _usedMaps;
            set => _usedMaps = value;
        }

        internal bool IsInheritanceMigrationCaseNecessary()
        {
            return this.MetaObjectVersion == 0;
        }

        /// <summary>
        /// AddUsedMap asserts before anything changes, so a blank map name or a version of 0 or
        /// less leaves Properties untouched. Every property with the same name is removed,
        /// duplicates included, and the new one is appended, so it moves to the end of the list.
        /// </summary>
        public MetaProperty SetValue(string propertyName, string declaringMap, int declaringMapVersion, object propertyValue)
        {
            var metaProperty = new MetaProperty(propertyName, declaringMap, declaringMapVersion);
            metaProperty.Values.Add(propertyValue);
            this.AddUsedMap(declaringMap, declaringMapVersion);
            // ToList takes a snapshot, because removing items while enumerating Properties
            // directly would throw.
            var metaPropertyToRemove = this.Properties.Where(property => property.Name == propertyName).ToList();
            metaPropertyToRemove.ForEach(property => this.Properties.Remove(property));
            this.Properties.Add(metaProperty);
            return metaProperty;
        }

        public void AddElementToListProperty<TProp>(Expression<Func<TProp>> property, string declaringMap, int declaringMapVersion, object elementValue)
        {
            var propertyName = property.GetMemberName();
            this.AddElementToListProperty(propertyName, declaringMap, declaringMapVersion, elementValue);
        }

        public void AddElementToListProperty(string listPropertyName, string declaringMap, int declaringMapVersion, object elementValue)
        {
            this.PrepareListElement(listPropertyName, declaringMap, declaringMapVersion);
            // Single throws if two properties share this name, which SetValue never produces but
            // direct assignment of Properties could.
            var listProperty = this.Properties.Single(metaProperty => metaProperty.Name == listPropertyName);
            listProperty.Values.Add(elementValue);
        }

        private void PrepareListElement(string listPropertyName, string declaringMap, int declaringMapVersion)
        {
            this.AddUsedMap(declaringMap, declaringMapVersion);

            // An existing property keeps its original declaring map and version; only UsedMaps
            // gains the new pair.
            if (this.Properties.FirstOrDefault(property => property.Name == listPropertyName) != null)
            {
                return;
            }

            var metaProperty = new MetaProperty(listPropertyName, declaringMap, declaringMapVersion);
            this.Properties.Add(metaProperty);
        }

        public void AddUsedMap(string declaringMap, int declaringMapVersion)
        {
            Assertion.NotNullOrWhiteSpace(declaringMap, () => declaringMap);
            Assertion.IsTrue(declaringMapVersion > 0, "declaringMapVersion must be > 0");

            // Identity is the map and version pair: writing ("A",1), ("A",2), ("A",1) leaves two
            // entries.
            if (this.UsedMaps.Any(usedMap => usedMap.MapIdentifier == declaringMap && usedMap.Version == declaringMapVersion))
            {
                return;
            }

            this.UsedMaps.Add(new UsedMap { MapIdentifier = declaringMap, Version = declaringMapVersion });
        }

        public T GetValue<T>(string propertyName, object defaultValue = null)
        {
            return this.GetValue<T>(propertyName, null, defaultValue);
        }

        /// <summary>
        /// Resolves in this order: a missing property gives the default, more than one value
        /// throws, a null first value gives the default, and anything else is converted. With a
        /// null default the result is default(T), for example 0 for int. A non-null default goes
        /// through the same conversion as a stored value.
        /// </summary>
        public T GetValue<T>(string propertyName, GenericTypeMapper mapper, object defaultValue = null)
        {
            var property = this.Properties.FirstOrDefault(metaProperty => metaProperty.Name == propertyName);
            if (property == null)
            {
                if (defaultValue == null)
                {
                    return default;
                }
                else
                {
                    return TryMapOrReturnValue<T>(defaultValue, mapper);
                }
            }

            // Multi-value list properties have to be read with GetList instead.
            if (property.Values.Count > 1)
            {
                throw new FenterixInvalidOperationException(
                    $"There was a get operation performed but more that 1 element found.");
            }

            var firstElement = property.Values.FirstOrDefault();
            if (firstElement == null)
            {
                if (defaultValue == null)
                {
                    return default;
                }
                else
                {
                    return TryMapOrReturnValue<T>(defaultValue, mapper);
                }
            }

            return TryMapOrReturnValue<T>(firstElement, mapper);
        }

        /// <summary>
        /// The property name comes from the lambda, and T is inferred from the lambda's return
        /// type.
        /// </summary>
        public T GetValue<T>(Expression<Func<T>> property, GenericTypeMapper mapper, object defaultValue = null)
        {
            var propertyName = property.GetPropertyName();
            return this.GetValue<T>(propertyName, mapper, defaultValue);
        }

        private static T TryMapOrReturnValue<T>(object value, GenericTypeMapper mapper = null)
        {
            // Four cases are handled. A plain value requested as MetaObject throws. Other plain
            // values are cast. A MetaObject requested as MetaObject is returned unchanged. Any
            // other nested MetaObject is mapped to T.
            var metaObject = value as MetaObject;
            if (metaObject == null)
            {
                if (typeof(T) == typeof(MetaObject))
                {
                    throw new FenterixInvalidOperationException("MetaObject expected.");
                }

                // This is an unboxing cast, so the exact type must match: a boxed int read as long
                // throws InvalidCastException.
                return (T) value;
            }
            else
            {
                if (typeof(T) == typeof(MetaObject))
                {
                    return (T) value;
                }
                else
                {
                    if (mapper != null)
                    {
                        return mapper.Map<T>(metaObject);
                    }

                    return metaObject.Map<T>();
                }
            }
        }

        public IEnumerable<object> GetList<TProp>(Expression<Func<TProp>> property)
        {
            var propertyName = property.GetMemberName();

            return this.GetList(propertyName);
        }

        public IEnumerable<object> GetList(string listPropertyName)
        {
            var listProperty = this.Properties.FirstOrDefault(property => property.Name == listPropertyName);
            if (listProperty != null)
            {
                // Returns the property's own Values collection rather than a copy.
                return listProperty.Values;
            }

            // A missing property yields an empty list, never null.
            return new List<object>();
        }

        /// <summary>
        /// The new object shares this Properties list, so changes through either object show in
        /// both. MetaObjectVersion and UsedMaps are not copied, so the result has MetaObjectVersion
        /// 0 from the parameterless constructor and no used maps.
        /// </summary>
        internal MetaObject<T> MakeGeneric<T>()
        {
            return new MetaObject<T>
            {
                MapIdentifier = this.MapIdentifier,
                Properties = this.Properties,
                Version = this.Version
            };
        }

        public override string ToString()
        {
            return $"MetaObject. Type: {MapIdentifier} - Properties: {this.Properties.Count}";
        }
    }
}
