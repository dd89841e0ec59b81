/*
 * Keeps two process-wide registries that map a behaviour type to a factory creating a new instance
 * of it: one for WCF client endpoint behaviours and one for service behaviours. Registration adds
 * under a lock on the dictionary, and the getters copy it under the same lock, so callers can
 * enumerate the result without holding the lock.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace VelnoLin.Tools.WcfProxy
{
    public abstract class ServiceBehaviourRegistrar
    {
        private static readonly Dictionary<Type, Func<IEndpointBehavior>> _clientBehaviours =
            new Dictionary<Type, Func<IEndpointBehavior>>();
        
        private static readonly Dictionary<Type, Func<IServiceBehavior>> _serverBehaviours =
            new Dictionary<Type, Func<IServiceBehavior>>();
        
        /// <summary>
        /// Registering the same type twice throws ArgumentException from Dictionary.Add. Each call
        /// to the stored factory returns a new instance.
        /// </summary>
        public static void RegisterClientBehaviour<TEndpointBehaviour>() where TEndpointBehaviour : IEndpointBehavior, new()
        {
            Func<IEndpointBehavior> InitTEndpointBehaviour_action() => () => new TEndpointBehaviour();

            lock (_clientBehaviours)
                _clientBehaviours.Add(typeof(TEndpointBehaviour), InitTEndpointBehaviour_action());
        }
        
        /// <summary>
        /// Same duplicate rule as client registration.
        /// </summary>
        public static void RegisterServerBehaviour<TServiceBehavior>() where TServiceBehavior : IServiceBehavior, new()
        {
            Func<IServiceBehavior> InitTServiceBehaviour_action() => () => new TServiceBehavior();

            lock (_serverBehaviours)
                _serverBehaviours.Add(typeof(TServiceBehavior), InitTServiceBehaviour_action());
        }

        /// <summary>
        /// Returns a snapshot, so later registrations do not appear in it.
        /// </summary>
        internal static Dictionary<Type, Func<IEndpointBehavior>> GetClientBehaviourRegistrations()
        {
            lock (_clientBehaviours)
                return new Dictionary<Type, Func<IEndpointBehavior>>(_clientBehaviours);
        }
        
        public static Dictionary<Type, Func<IServiceBehavior>> GetServerBehaviourRegistrations()
        {
            lock (_serverBehaviours)
                return new Dictionary<Type, Func<IServiceBehavior>>(_serverBehaviours);
        }
    }
}
