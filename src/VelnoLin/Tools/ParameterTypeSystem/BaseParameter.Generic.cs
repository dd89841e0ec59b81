using VelnoLin.Tools.ParameterTypeSystem;
using System;

namespace VelnoLin.Tools.ParameterTypeSystem
{
    /// <summary>
    /// A base parameter from which all parameters descend.
    /// </summary>
    internal abstract class BaseParameter<T> : BaseParameter, IRuntimeParameter<T>
    {
        private readonly Func<T> _getValue;
        private readonly Action<T> _setValue;

        /// <summary>
        /// Creates an instance of a <see cref="BaseParameter{T}"/>.
        /// </summary>
        protected BaseParameter(string name, Func<T> getValue, Action<T> setValue = default)
        {
            // A setter without a getter is rejected; a getter alone is allowed and yields a
            // read-only parameter.
            if (getValue is null && setValue is not null)
                throw new Exception("GetValue and SetValue funcs must either be both specified of both unspecified.");

            _getValue = getValue;
            _setValue = setValue;

            Name = name;
        }

        /// <summary>
        /// The name of this meta property.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Returns true if the property supports setting.
        /// </summary>
        public bool CanSet => _setValue is not null;

        /// <summary>
        /// Gets the value of the parameter.
        /// </summary>
        public T GetValue()
        {
            return _getValue();
        }

        /// <summary>
        /// Non-generic access boxes the typed value, so value-type results come back as boxed
        /// objects.
        /// </summary>
        object IRuntimeParameter.GetValue()
        {
            return GetValue();
        }

        /// <summary>
        /// Sets the value of the parameter.
        /// </summary>
        public virtual void SetValue(T value)
        {
            // Calling this on a parameter with no setter fails on the null delegate, so check
            // CanSet first.
            _setValue(value);
        }

        void IRuntimeParameter.SetValue(object value)
        {
            // Convert.ChangeType lets callers pass convertible values, for example the string
            // "1.5" or an int 3 for a double parameter; values that cannot convert throw.
            SetValue((T)Convert.ChangeType(value, typeof(T)));
        }

        /// <summary>
        /// True only when a getter was supplied; a parameter built without delegates has no runtime
        /// backing.
        /// </summary>
        internal override bool HasRuntimeInfo => _getValue is not null;
    }
}
