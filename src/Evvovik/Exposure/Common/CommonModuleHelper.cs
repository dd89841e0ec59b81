using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Rendering;
using VelnoLin.Tools.Extensions.Rendering.Contracts;
using Evvovik.Exposure.Common;
using Evvovik.Exposure.Common.Viewsets;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Indication;

namespace Evvovik.Exposure.Common
{
    /// <summary>
    /// Provides helper methods to initialize the common project
    /// </summary>
    public class CommonModuleHelper
    {
        /// <summary>
        /// The private constructor keeps the class static-only; its hooks are called by the
        /// container with no instance.
        /// </summary>
        private CommonModuleHelper()
        { }

        /// <summary>
        /// OnPreInitialize-Hook - all services within the VelnoLin.Container will be registered after this method invokes
        /// </summary>
        /// <param name="container"></param>
        public static void OnPreInitialize(IFenterixContainer container)
        {
            // These registrations must happen here, before the container builds its services, or
            // the Resolve calls in OnPostInitialize would find nothing.
            container.Register<IViewsetRenderer, ViewsetRenderer>();
            container.Register<ViewsetScanRendererFactory>();
            container.Register<ISnippetRepositoryFactory, SnippetRepositoryFactory>();
        }

        /// <summary>
        /// OnPostInitialize-Hook - all services within the VelnoLin.Container have been registered before invoking this method
        /// </summary>
        /// <param name="container"></param>
        public static void OnPostInitialize(IFenterixContainer container)
        {
            // Runs after registration so both the render service and the factory registered above
            // can be resolved.
            var rendererService = container.Resolve<IRenderService>();
            rendererService.RegisterRendererFactory(container.Resolve<ViewsetScanRendererFactory>());
        }
    }
}
