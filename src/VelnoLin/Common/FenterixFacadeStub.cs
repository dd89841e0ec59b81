using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Tools;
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
        /// The types of this stub's part: those of its assembly in its namespace or below it. All parts stand in
        /// one library, whose WPF types cannot be loaded where WPF is missing (Mono); those are left out.
        /// </summary>
        protected IEnumerable<TypeInfo> DefinedTypes =>
            TypesLoadedHook.GetLoadableTypes(GetType().Assembly)
                .Where(type => (type.Namespace + ".").StartsWith(GetType().Namespace + "."))
                .Select(type => type.GetTypeInfo());

        /// <summary>
        /// Registration part of the container on the server side.
        /// </summary>
        public abstract void RegisterComponents(IFenterixContainer container);

        /// <summary>
        /// Registration part of the container on the server side.
        /// </summary>
        public virtual Task RegisterComponentsAsync(IFenterixContainer container) =>
            Task.Run(() => RegisterComponents(container));

        /// <summary>
        /// Initialization part of the container on the client side.
        /// </summary>
        public abstract void InitializeFacadeConsumers(IFenterixContainer container);

        /// <summary>
        /// Initialization part of the container on the client side.
        /// </summary>
        public virtual Task InitializeFacadeConsumersAsync(IFenterixContainer container, TaskScheduler taskScheduler) =>
            Task.Factory.StartNew(() => InitializeFacadeConsumers(container), CancellationToken.None, TaskCreationOptions.None, taskScheduler ?? TaskScheduler.Default);
    }
}
