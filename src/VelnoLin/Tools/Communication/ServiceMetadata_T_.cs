using System.Collections.Generic;

namespace VelnoLin.Tools.Communication
{
    /// <summary>
    /// Contains metadata about the service with the interface <typeparamref name="T"/>.
    /// </summary>
    /// <typeparam name="T">The service interface type.</typeparam>
    public class ServiceMetadata<T> : ServiceMetadata
    {
        /// <summary>
        /// Contains metadata about the service with the interface <typeparamref name="T"/>.
        /// </summary>
        /// <param name="disabledLoggingMethods">The names of the methods in the service that should not be logged when their service methods are invoked, null if none.</param>
        public ServiceMetadata(IEnumerable<string> disabledLoggingMethods = null)
            : base(typeof(T), disabledLoggingMethods)
        {
        }
    }
}
