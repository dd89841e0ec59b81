/*
 * Wraps one property or field of a mapped type behind get and set delegates, so callers read and
 * write either kind the same way. Both public constructors delegate to the private one, which
 * requires a converter whenever source and member types differ; they then install the accessors.
 * SetValue checks the incoming value against the source type, converts it if a converter exists,
 * checks the result against the member type and only then calls the setter.
 */
using System;
using VelnoLin.Tools.Exceptions;

namespace VelnoLin.Tools.TypeMapping
{
    internal class PropertyOrFieldMapping
    {
        /// <summary>
        /// Null for a property without a setter; CanSet reports this and SetValue throws.
        /// </summary>
        private readonly Action<object, object> _setMethod;
        private readonly Func<object, object> _getMethod;
        private readonly Type _genericSourceType;
        private readonly Func<object, object> _valueConverter;

        public PropertyOrFieldMapping(System.Reflection.PropertyInfo property, Type genericMemberType, Type genericSourceType,
            string versionedName, Func<MetaObject, object> getValueOverride, Func<object, object> valueConverter)
            : this(genericMemberType, genericSourceType, property.Name, versionedName, getValueOverride, valueConverter)
        {
            // Reads go straight to the reflected member; GetValueOverride is only exposed, and
            // GetValue never consults it.
            _getMethod = instance => property.GetValue(instance, null);
            // A property without any setter is read only: CanSet tells the mapper to skip it.
            var setter = property.GetPropertySetter();
            if (setter != null)
                _setMethod = (instance, value) => setter.Invoke(instance, new[] { value });
        }

        public PropertyOrFieldMapping(System.Reflection.FieldInfo field, Type genericMemberType, Type genericSourceType,
            string versionedName, Func<MetaObject, object> getValueOverride, Func<object, object> valueConverter)
            : this(genericMemberType, genericSourceType, field.Name, versionedName, getValueOverride, valueConverter)
        {
            // Both delegates are always set for a field, so CanSet returns true for every field
            // mapping.
            _getMethod = field.GetValue;
            _setMethod = field.SetValue;
        }

        private PropertyOrFieldMapping(Type genericMemberType, Type genericSourceType, string name,
            string versionedName, Func<MetaObject, object> getValueOverride, Func<object, object> valueConverter)
        {
            // Equal types need no converter. For example, a string member fed from an int source
            // throws here unless valueConverter is given. A converter passed for equal types is
            // still applied.
            if (genericMemberType != genericSourceType && valueConverter == null)
            {
                throw new FenterixInvalidArgumentException(
                    "When sourcetype and membertype differ, a value conversion function must be specified.");
            }

            GenericMemberType = genericMemberType;
            _genericSourceType = genericSourceType;
            Name = name;
            GetValueOverride = getValueOverride;
            _valueConverter = valueConverter;
            VersionedName = versionedName ?? name;
        }

        public Type GenericMemberType { get; private set; }

        public string Name { get; private set; }

        public string VersionedName { get; private set; }

        public Func<MetaObject, object> GetValueOverride { get; private set; }

        public object GetValue(object instance)
        {
            return _getMethod(instance);
        }

        public bool CanSet()
        {
            return _setMethod != null;
        }

        public void SetValue(object instance, object propertyValue)
        {
            if (_setMethod == null)
            {
                throw new FenterixInvalidOperationException("No set method found.");
            }

            // Values which are no instance of SourceType are not converted by default.
            if (!propertyValue.IsInstanceOf(_genericSourceType))
            {
                throw new FenterixInvalidOperationException("SourceType '" + _genericSourceType.FullName +
                                                       "' doesnt match value: " + propertyValue);
            }

            // The converter, when present, runs on every value, even when source and member types
            // are the same.
            if (_valueConverter != null)
            {
                propertyValue = _valueConverter(propertyValue);
            }

            // A converter returning the wrong type is caught here, before the setter runs, so the
            // member is left unchanged.
            if (!propertyValue.IsInstanceOf(GenericMemberType))
            {
                throw new FenterixInvalidOperationException("Value '" + propertyValue + "' cannot set for type " +
                                                       _genericSourceType.FullName +
                                                       ". Are you missing a conversion function?");
            }

            // For properties this invokes the setter found by GetPropertySetter, passing the
            // converted value.
            _setMethod(instance, propertyValue);
        }
    }
}
