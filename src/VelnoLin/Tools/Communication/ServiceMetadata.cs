using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Tools.Communication
{
    /// <summary>
    /// Contains metadata about a service.
    /// </summary>
    public abstract class ServiceMetadata
    {
        private readonly List<string> _disabledLoggingMethods;

        /// <summary>
        /// Contains metadata about a service.
        /// </summary>
        /// <param name="serviceInterfaceType">The type definition of the service interface.</param>
        /// <param name="disabledLoggingMethods">The names of the methods in the service that should not be logged when their service methods are invoked, null if none.</param>
        protected ServiceMetadata(Type serviceInterfaceType, IEnumerable<string> disabledLoggingMethods)
        {
            _disabledLoggingMethods = new List<string>();
            ServiceInterfaceType = serviceInterfaceType;

            // A null list means every method is logged.
            if (disabledLoggingMethods != null)
            {
                foreach (var methodName in disabledLoggingMethods)
                {
                    // Each name is checked against the interface, so one unknown name makes the
                    // constructor throw.
                    DisableLogging(methodName);
                }
            }
        }

        /// <summary>
        /// The definition of the service interface type.
        /// </summary>
        public Type ServiceInterfaceType { get; }

        /// <summary>
        /// Determines if logging is enabled for given method.
        /// </summary>
        /// <param name="methodName">The name of the method to check if logging is enabled in.</param>
        public bool IsLoggingEnabled(string methodName) => _disabledLoggingMethods.Contains(methodName) is false;

        private void DisableLogging(string methodName)
        {
            // Matching is by name only, so disabling one name covers every overload with that
            // name. GetMethods only looks at the interface's own public methods, not at inherited
            // interfaces.
            var methodExists = ServiceInterfaceType.GetMethods().Any(methodInfo => methodInfo.Name == methodName);
            if (methodExists is false)
                throw new Exception("Method not found: " + methodName);

            // A name listed twice is stored twice, which does no harm because lookups only test
            // Contains.
            _disabledLoggingMethods.Add(methodName);
        }
    }
}
