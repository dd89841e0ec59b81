/*
 * Registers the navigation model and its visibility controller as container singletons and creates
 * them when the application starts. The controller is built with an explicit constructor signature
 * whose six types match, in order, the parameters of its constructor. OnStartUp resolves the
 * model, view model and controller so their constructors run at startup rather than on first use.
 * The controller's constructor is where the save commands are created.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Commands.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Business.MediaWorkspaceNavigation.Contracts;
using Evvovik.Presentation.MediaWorkspaceNavigation.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Business.MediaWorkspaceNavigation
{
    [FenterixModule(ModuleName = "Business.MediaWorkspaceNavigation")]
    public class MediaWorkspaceNavigationModule : FenterixModuleBase
    {
        public override void OnPreInitialization(IFenterixContainer container)
        {
            container.RegisterSingletonInstance<IMediaWorkspaceNavigationModel, MediaWorkspaceNavigationModel>();
            // This type list must be kept in the same order as the controller's constructor
            // parameters.
            container.RegisterSingletonInstance<IMediaWorkspaceNavigationVisibilityController, MediaWorkspaceNavigationVisibilityController>(
                    new FenterixInjectionConstructor(new object[]
                    {
                        typeof(IFenterixEventAggregator),
                        typeof(ILayoutManager),
                        typeof(IMainWorkflowPhaseModel),
                        typeof(IMediaWorkspaceNavigationModel),
                        typeof(IFenterixCommandManager),
                        typeof(IMediaSessionManager)
                    }));
        }

        public override void OnInitialization(IFenterixContainer container)
        {
        }

        public override void OnStartUp(IFenterixContainer container)
        {
            // Resolving here forces creation of the singletons; the returned instances are not
            // kept.
            container.Resolve<IMediaWorkspaceNavigationModel>();
            container.Resolve<IMediaWorkspaceNavigationViewModel>();
            container.Resolve<IMediaWorkspaceNavigationVisibilityController>();
        }
    }
}
