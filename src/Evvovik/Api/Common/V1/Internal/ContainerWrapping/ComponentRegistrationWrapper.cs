using VelnoLin.Tools.Extensions.Container.Contracts;

namespace Evvovik.Api.Common.V1.Internal.ContainerWrapping
{
    /// <summary>
    /// Each fluent call wraps the new host registration the call returns, so chains keep working on
    /// the host object.
    /// </summary>
    internal class ComponentRegistrationWrapper : IComponentRegistration
    {
        private readonly VelnoLin.Tools.Extensions.Container.Contracts.IComponentRegistration _fenterixContainerConfiguration;

        public ComponentRegistrationWrapper(VelnoLin.Tools.Extensions.Container.Contracts.IComponentRegistration fenterixContainerConfiguration)
        {
            _fenterixContainerConfiguration = fenterixContainerConfiguration;
        }

        public IComponentRegistration Singleton()
        {
            return new ComponentRegistrationWrapper(_fenterixContainerConfiguration.Singleton());
        }

        public IComponentRegistration PerRequest()
        {
            return new ComponentRegistrationWrapper(_fenterixContainerConfiguration.PerRequest());
        }

        public IComponentRegistration As<T>()
        {
            // As maps onto the host's SetRole.
            return new ComponentRegistrationWrapper(_fenterixContainerConfiguration.SetRole<T>());
        }
    }
}
