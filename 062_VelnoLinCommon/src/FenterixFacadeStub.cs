using System.Threading;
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
        /// Modules derive from this base and implement the synchronous forms of component
        /// registration and consumer initialization; the asynchronous forms run those unless a
        /// module overrides them. Only the asynchronous consumer step also receives a TaskScheduler.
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
        public virtual Task RegisterComponentsAsync(QuaraRix container) =>
            Task.Run(() => RegisterComponents(container));

        /// <summary>
        /// Initialization part of the container on the client side.
        /// </summary>
        public abstract void InitializeFacadeConsumers(QuaraRix container);

        /// <summary>
        /// Initialization part of the container on the client side.
        /// </summary>
        public virtual Task InitializeFacadeConsumersAsync(QuaraRix container, TaskScheduler taskScheduler) =>
            Task.Factory.StartNew(() => InitializeFacadeConsumers(container), CancellationToken.None, TaskCreationOptions.None, taskScheduler ?? TaskScheduler.Default);
    }
}
