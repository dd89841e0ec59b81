using System;
using System.Collections.Generic;

namespace VelnoLin.Tools.Extensions.Mixins
{
    /// <summary>
    /// The values mixed into one object, at most one value per type.
    /// </summary>
    public class MixinContainer
    {
        private readonly Dictionary<Type, object> _values = new Dictionary<Type, object>();

        /// <summary>
        /// A container of the <paramref name="target"/>, the object that the values are mixed into.
        /// </summary>
        public MixinContainer(object target = null)
        {
            Target = target;
        }

        public object Target { get; }

        internal bool TryGet(Type type, out object value) => _values.TryGetValue(type, out value);

        internal void Set(Type type, object value) => _values[type] = value;

        internal bool Remove(Type type) => _values.Remove(type);
    }
}
