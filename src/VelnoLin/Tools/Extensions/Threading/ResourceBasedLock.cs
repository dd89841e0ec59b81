using System;
using System.Runtime.CompilerServices;

namespace VelnoLin.Tools.Extensions.Threading
{
    /// <summary>
    /// Serializes calls per resource: calls for the same resource object run one after another, calls for different
    /// resources run side by side. A resource's lock lives as long as the resource itself.
    /// </summary>
    public sealed class ResourceBasedLock
    {
        private readonly ConditionalWeakTable<object, object> _locks = new ConditionalWeakTable<object, object>();

        public T SerializeCallForResource<T>(object resource, Func<T> call)
        {
            lock (_locks.GetValue(resource, _ => new object()))
            {
                return call();
            }
        }
    }
}
