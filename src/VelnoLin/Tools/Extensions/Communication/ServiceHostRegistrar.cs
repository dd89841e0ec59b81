/*
 * Collects endpoint registrations into two separate lists, one for regular hosts and one for
 * streaming hosts. Each register method checks the address first, then wraps the caller's typed
 * factory and metadata in an EndpointConfiguration. The two properties expose snapshots of the
 * lists.
 */
using VelnoLin.Tools.Communication;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Tools.Extensions.Communication
{
    public class ServiceHostRegistrar : IServiceHostRegistrar
    {
        readonly List<EndpointConfiguration> _serviceHostInfos;
        readonly List<EndpointConfiguration> _streamingServiceHostInfos;

        /// <summary>
        /// ToList builds a new list on every read, so callers cannot add to or remove from the
        /// registrar's internal storage through this property.
        /// </summary>
        public IEnumerable<EndpointConfiguration> ServiceHostInfos { get { return _serviceHostInfos.ToList(); } }
        public IEnumerable<EndpointConfiguration> StreamingServiceHostInfos { get { return _streamingServiceHostInfos.ToList(); } }

        public void RegisterHost<T>(Func<T> serviceFacadeFactory, string relativeAddress, ServiceMetadata<T> metadata)
            where T : class
        {
            AssertRelativeAddressDoesNotExist(relativeAddress);
            // Func<T> is accepted as Func<object> through delegate covariance, which the class
            // constraint on T allows.
            _serviceHostInfos.Add(new EndpointConfiguration(serviceFacadeFactory, relativeAddress, metadata));
        }

        public void RegisterStreamingHost<T>(Func<T> serviceFacadeFactory, string relativeAddress, ServiceMetadata<T> metadata)
            where T : class
        {
            AssertRelativeAddressDoesNotExist(relativeAddress);
            _streamingServiceHostInfos.Add(new EndpointConfiguration(serviceFacadeFactory, relativeAddress, metadata));
        }

        private void AssertRelativeAddressDoesNotExist(string relativeAddress)
        {
            // The comparison ignores case under the invariant culture, so registering "Orders"
            // after "orders" throws.
            if (_serviceHostInfos.Any(endpointConfiguration => endpointConfiguration.RelativeAddress.Equals(relativeAddress, StringComparison.InvariantCultureIgnoreCase)))
                throw new Exception("There is already a host registered with address " + relativeAddress);
        }

        public ServiceHostRegistrar()
        {
            _serviceHostInfos = new List<EndpointConfiguration>();
            _streamingServiceHostInfos = new List<EndpointConfiguration>();
        }
    }
}
