/*
 * Presents interface T as a dynamic object that sends each call to one of two WCF client proxies.
 * ActLike wraps this object as T, so calls on the interface arrive in TryInvokeMember, which
 * resolves the method and picks the streaming or the buffered proxy.
 */
using System;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.ServiceModel.Description;
using ImpromptuInterface;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Communication;

namespace VelnoLin.Tools.Extensions.Communication.WcfProxy
{
    internal class RelayProxy<T> : DynamicObject where T : class
    {
        private readonly WcfClientProxy<T> _streamingProxy;
        private readonly WcfClientProxy<T> _bufferedProxy;
        private readonly MethodResolver _methodResolver;
        private readonly T _value;

        public RelayProxy(ServiceMetadata<T> metadata, ServiceEndpoint streamingServiceEndpoint, ServiceEndpoint bufferedServiceEndpoint, ILogger logger)
        {
            _methodResolver = new MethodResolver(typeof(T));

            if (!typeof(T).IsInterface)
            {
                throw new Exception("Proxy can only work with interfaces.");
            }

            _streamingProxy = new WcfClientProxy<T>(metadata, streamingServiceEndpoint, logger, true);
            _bufferedProxy = new WcfClientProxy<T>(metadata, bufferedServiceEndpoint, logger, false);
            _value = this.ActLike<T>();
        }

        public T Value => _value;
        
        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            var method = _methodResolver.FindMethod(binder.Name);
            // Returning false for an unknown name lets the dynamic binder raise its usual
            // missing-member error.
            if (method == null)
            {
                result = null;
                return false;
            }

            // The streaming proxy is chosen if the method has StreamedAttribute, any argument is a
            // Stream, or the expected return type is Stream or a subclass of it. For example, a
            // call that passes a FileStream goes to the streaming endpoint even without the
            // attribute.
            if (method.IsStreamed || args.Any(a => a is Stream) || typeof(Stream).IsAssignableFrom(binder.ReturnType))
            {
                return _streamingProxy.TryInvokeMember(binder, args, out result);
            }
            
            return _bufferedProxy.TryInvokeMember(binder, args, out result);
        }
    }
}
