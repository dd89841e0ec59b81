/*
 * Immutable record of one hosted endpoint: a factory that produces the service facade object, the
 * relative address it is reached at, and its ServiceMetadata. ServiceHostRegistrar creates these
 * records and exposes them through its lists.
 */
using VelnoLin.Tools.Communication;
using System;

namespace VelnoLin.Tools.Extensions.Communication
{
    public class EndpointConfiguration
    {
        readonly Func<object> _serviceFacadeFactory;
        readonly string _relativeAddress;
        readonly ServiceMetadata _metadata;

        /// <summary>
        /// The constructor is internal, so instances are created only inside this assembly.
        /// </summary>
        internal EndpointConfiguration(Func<object> serviceFacadeFactory, string relativeAddress, ServiceMetadata metadata)
        {
            _serviceFacadeFactory = serviceFacadeFactory;
            _relativeAddress = relativeAddress;
            _metadata = metadata;
        }

        public Func<object> ServiceFacadeFactory { get { return _serviceFacadeFactory; } }
        public string RelativeAddress { get { return _relativeAddress; } }
        public ServiceMetadata Metadata { get { return _metadata; } }
    }
}
