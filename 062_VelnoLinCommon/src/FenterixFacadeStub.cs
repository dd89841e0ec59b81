using System.Threading.Tasks;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Common
{
    /// <summary>
    /// Stub class for directing the initialization of the VelnoLin Facade.
    /// </summary>
    public abstract class FenterixFacadeStub
    {
        /// <summary>
        /// Modules derive from this base and must implement both the synchronous and asynchronous
        /// forms of component registration and consumer initialization. Only the asynchronous
        /// consumer step also receives a TaskScheduler.
        /// </summary>
        protected FenterixFacadeStub()
        {
        }

        /// <summary>
        /// Registration part of the container on the server side.
        /// </summary>
        public abstract void RegisterComponents(QuaraRix container);

        /// <summary>
        /// Registration part of the container on the server side.
        /// </summary>
        public abstract Task RegisterComponentsAsync(QuaraRix container);

        /// <summary>
        /// Initialization part of the container on the client side.
        /// </summary>
        public abstract void InitializeFacadeConsumers(QuaraRix container);

        /// <summary>
        /// Initialization part of the container on the client side.
        /// </summary>
        public abstract Task InitializeFacadeConsumersAsync(QuaraRix container, TaskScheduler taskScheduler);
    }
}
