/*
 * Registers the server's exposure services in the container, then synchronizes the default
 * templates once startup finishes. Pre-initialization runs the shared common setup first, then
 * registers the template synchronizer and binds the viewbox render strategy to the server
 * implementation. Post-initialization runs the shared post-setup and then resolves the
 * synchronizer. If WPF types cannot load, it logs a warning instead of failing the module.
 */
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using Evvovik.Exposure.Common;
using Evvovik.Exposure.Common.Viewsets;
using VelnoLin.Tools.Extensions.Modularity;
using Evvovik.Exposure.Server.Viewsets;

namespace Evvovik.Exposure.Server
{
    [FenterixModule(ModuleName = "Evvovik.Exposure.Server", IncludeInRoles = "Server")]
    public class ServerExposureModule : FenterixModuleBase
    {
        public override void OnPreInitialization(IFenterixContainer container)
        {
            CommonModuleHelper.OnPreInitialize(container);
            container.Register<DefaultTemplateSynchronizer>();
            container.Register<IViewboxRenderStrategy, ServerViewboxRenderStrategy>();
        }

        public override void OnPostInitialization(IFenterixContainer container)
        {
            // Both calls share one try block, so a TypeLoadException in the common post-setup also
            // skips template synchronization.
            try
            {
                CommonModuleHelper.OnPostInitialize(container);
                // This resolves only after the common post-setup, so the synchronizer runs against
                // a fully initialized container.
                container.Resolve<DefaultTemplateSynchronizer>().SynchronizeDefaultTemplates();
            }
            catch (System.TypeLoadException exception)
            {
                // Only where WPF does not load (Mono): the render service and viewset renderer render to BitmapSource.
                container.Resolve<VelnoLin.Tools.Extensions.Logging.Contracts.ILoggerService>().GetLogger(GetType()).Warn("Viewset rendering and default templates skipped: WPF does not load", exception);
            }
        }
    }
}
