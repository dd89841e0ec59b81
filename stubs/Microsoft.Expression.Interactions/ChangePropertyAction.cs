// A stand-in for ChangePropertyAction of Microsoft.Expression.Interactions (the Blend SDK actions), written from its
// callers in this tree. It does the work for real: when its trigger fires, it sets the public property named
// PropertyName of its target (TargetObject, else the element it is attached to) to Value, converting Value to the
// property's type where needed. Not here: the animated change (Duration) and Increment of the original.
namespace Microsoft.Expression.Interactivity.Core
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Reflection;
    using System.Windows.Interactivity;

    public class ChangePropertyAction : TargetedTriggerAction
    {
        public string PropertyName { get; set; }

        public object Value { get; set; }

        protected override void Invoke(object parameter)
        {
            var target = Target;
            if (target == null || string.IsNullOrEmpty(PropertyName))
            {
                return;
            }

            var property = target.GetType().GetProperty(PropertyName, BindingFlags.Instance | BindingFlags.Public);
            if (property == null || !property.CanWrite)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
                    "The type '{0}' has no writable property '{1}'.", target.GetType().Name, PropertyName));
            }

            property.SetValue(target, ConvertTo(Value, property.PropertyType), null);
        }

        private static object ConvertTo(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }

            var converter = TypeDescriptor.GetConverter(type);
            if (converter.CanConvertFrom(value.GetType()))
            {
                return converter.ConvertFrom(null, CultureInfo.InvariantCulture, value);
            }

            return Convert.ChangeType(value, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
        }
    }
}
