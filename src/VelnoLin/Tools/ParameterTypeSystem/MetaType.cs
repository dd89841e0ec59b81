using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace VelnoLin.Tools.ParameterTypeSystem
{
    /// <summary>
    /// This class is used to define a meta type. This meta type can be used to describe arbitrary classes or abstract information.
    /// </summary>
    public class MetaType
    {
        /// <summary>
        /// Parameters keep their insertion order, and nothing stops two parameters from sharing a
        /// name.
        /// </summary>
        private readonly List<BaseParameter> _parameters;

        /// <summary>
        /// Creates a new <see cref="MetaType"/> instance.
        /// </summary>
        public MetaType(Func<string> name)
        {
            _parameters = new List<BaseParameter>();
            Name = name;
        }

        /// <inheritdoc cref="Infrastructure.Core.Interfaces.TypeSystem.IMetaType.Name"/>
        public Func<string> Name { get; private set; }

        /// <summary>
        /// Returns the list of <typeparamref name="T"/> described by this instance.
        /// </summary>
        public IEnumerable<T> GetMetaParametersOfType<T>() where T : IMetaParameter
        {
            // A parameter counts as configuration only while it has no runtime info, so the same
            // parameter never appears in both this list and the runtime list.
            return _parameters.Where(baseParameter => !baseParameter.HasRuntimeInfo).OfType<T>().ToList();
        }

        /// <summary>
        /// Returns the list of <typeparamref name="T"/> described by this instance.
        /// </summary>
        public IEnumerable<T> GetRuntimeParametersOfType<T>() where T : IRuntimeParameter
        {
            // The list is materialised, so later Add calls do not change a result already returned
            // to a caller.
            return _parameters.Where(baseParameter => baseParameter.HasRuntimeInfo).OfType<T>().ToList();
        }

        /// <summary>
        /// Adds a double parameter to the meta type.
        /// </summary>
        public MetaType AddParameterDouble(string name, double minValue = double.MinValue,
            double maxValue = double.MaxValue, Func<double> getter = null, Action<double> setter = null)
        {
            // Returning this lets calls be chained, for example
            // AddParameterDouble("Gain").AddParameterInteger("Count").
            _parameters.Add(new DoubleParameter(name, getter, setter, minValue, maxValue));
            return this;
        }

        /// <summary>
        /// Adds a double parameter to the meta type.
        /// </summary>
        public MetaType AddParameterDouble(string name, Expression<Func<double>> propertyExpression, object instance, double minValue = double.MinValue,
            double maxValue = double.MaxValue)
        {
            var propertyInfo = propertyExpression.GetPropertyInfo();
            // The property is looked up once here, but its value is read on every getter call, so
            // the getter always reflects the current state of the instance.
            return AddParameterDouble(name, minValue, maxValue, () => Convert.ToDouble(propertyInfo.GetValue(instance)), d => propertyInfo.SetValue(instance, d));
        }

        /// <summary>
        /// Adds an integer parameter to the meta type.
        /// </summary>
        public MetaType AddParameterInteger(string name, int minValue = int.MinValue,
            int maxValue = int.MaxValue, Func<int> getter = null, Action<int> setter = null)
        {
            _parameters.Add(new IntegerParameter(name, getter, setter, minValue, maxValue));
            return this;
        }

        /// <summary>
        /// Adds an integer parameter to the meta type.
        /// </summary>
        public MetaType AddParameterInteger(string name, Expression<Func<int>> propertyExpression, object instance, int minValue = int.MinValue,
            int maxValue = int.MaxValue)
        {
            var propertyInfo = propertyExpression.GetPropertyInfo();
            // Convert.ToInt32 lets the getter accept a boxed numeric value of another type, for
            // example a long 5 becomes 5.
            return AddParameterInteger(name, minValue, maxValue, () => Convert.ToInt32(propertyInfo.GetValue(instance)), i => propertyInfo.SetValue(instance, i));
        }

        /// <summary>
        /// Adds a string parameter to the meta type.
        /// </summary>
        public MetaType AddParameterString(string name, int maxLength = int.MaxValue, Func<string> getter = null, Action<string> setter = null)
        {
            _parameters.Add(new StringParameter(name, getter, setter, maxLength));
            return this;
        }

        /// <summary>
        /// Adds a string parameter to the meta type.
        /// </summary>
        public MetaType AddParameterString(string name, Expression<Func<string>> propertyExpression, object instance, int maxLength = int.MaxValue)
        {
            var propertyInfo = propertyExpression.GetPropertyInfo();
            // Convert.ToString turns a null property value into an empty string, so this getter
            // never returns null.
            return AddParameterString(name, maxLength, () => Convert.ToString(propertyInfo.GetValue(instance)), s => propertyInfo.SetValue(instance, s));
        }

        /// <summary>
        /// Adds a boolean parameter to the meta type.
        /// </summary>
        public MetaType AddParameterBoolean(string name, Func<bool> getter = null, Action<bool> setter = null)
        {
            _parameters.Add(new BooleanParameter(name, getter, setter));
            return this;
        }

        /// <summary>
        /// Adds a boolean parameter to the meta type.
        /// </summary>
        public MetaType AddParameterBoolean(string name, Expression<Func<bool>> propertyExpression, object instance)
        {
            var propertyInfo = propertyExpression.GetPropertyInfo();
            return AddParameterBoolean(name, () => Convert.ToBoolean(propertyInfo.GetValue(instance)), b => propertyInfo.SetValue(instance, b));
        }

        /// <summary>
        /// Adds an enum parameter to the meta type, where the enum is resolved at load-time (f.e. at design-time or compile-time)
        /// </summary>
        /// <typeparam name="TEnum">The type of the enum</typeparam>
        /// <param name="name">The name of the parameter for the enum</param>
        /// <param name="enumNameMappings">A mapping between the enum values and string names. For example "MyEnumValue" -> "My enum is f*** awesome!"</param>
        /// <param name="getter">The getter of the parameter. If not specified, the parameter will likely be a readonly parameter</param>
        /// <param name="setter">The setter of the parameter. If not specified, the parameter will likely be a readonly parameter</param>
        public MetaType AddParameterEnum<TEnum>(string name, IEnumerable<Tuple<TEnum, string>> enumNameMappings, Func<TEnum> getter = null, Action<TEnum> setter = null)
        {
            Func<object> objGetter = null;
            if (getter != null)
            {
                // The value is boxed as an object, so the enum parameter can hold any enum type
                // behind one signature.
                objGetter = () => getter();
            }
            Action<object> objSetter = null;
            if (setter != null)
            {
                // The cast unboxes to TEnum and throws InvalidCastException if the value is not
                // exactly that enum type, for example a plain int.
                objSetter = o => setter((TEnum)o);
            }
            // Each mapping tuple becomes one EnumValue in the given order, and a null mapping
            // sequence throws here before anything is added.
            _parameters.Add(new EnumParameter(typeof(TEnum), name, objGetter, objSetter, enumNameMappings.Select(mapping => new EnumValue(mapping.Item1, mapping.Item2)).ToList()));
            return this;
        }

        /// <summary>
        /// Adds an enum parameter to the meta type, where the enum is resolved at load-time (f.e. at design-time or compile-time)
        /// </summary>
        /// <typeparam name="TEnum">The type of the enum</typeparam>
        /// <param name="name">The name of the parameter for the enum</param>
        /// <param name="enumNameMappings">A mapping between the enum values and string names. For example "MyEnumValue" -> "My enum is f*** awesome!"</param>
        public MetaType AddParameterEnum<TEnum>(string name, IEnumerable<Tuple<TEnum, string>> enumNameMappings, Expression<Func<TEnum>> propertyExpression, object instance)
        {
            var propertyInfo = propertyExpression.GetPropertyInfo();
            // The setter receives an already typed TEnum, so the value is written to the property
            // without any conversion.
            return AddParameterEnum(name, enumNameMappings, () => (TEnum)propertyInfo.GetValue(instance),
                o => propertyInfo.SetValue(instance, o));
        }
    }
}
