/*
 * Wires the compare workspace ("CompareDesk") into the application on startup. The model mapping
 * is registered first, during pre-initialization. At startup, the module resolves the workspace
 * manager, side sorter and open-media registrar. It registers the model as a workspace prototype,
 * gives the sorter an order-hint rule, and adds the workspace to both the open-media control and
 * workspace navigation. All of these use the same key and the Exam category.
 */
using System.Linq;
using Evvovik.Business.MediaCompare.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Presentation.Controls.Contracts.OpenMedia;
using Evvovik.MediaCompare.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Presentation.Common.Contracts.MediaWorkspaceNavigation;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace Evvovik.Business.MediaCompare
{
    [FenterixModule(ModuleName = "Business.MediaCompare")]
    public class MediaCompareModule : FenterixModuleBase
    {
        public override void OnPreInitialization(IFenterixContainer container)
        {
            // OnStartUp resolves IMediaCompareModel, so it depends on this mapping.
            container.Register<IMediaCompareModel, MediaCompareModel>();
        }
 
        public override void OnStartUp(IFenterixContainer container)
        {
            base.OnStartUp(container);

            var workspaceManager = container.Resolve<IMediaWorkspaceManager>();
            var workspaceSideSorter = container.Resolve<IOrderHintBasedMediaWorkspaceSorterRegistrar>();
            var openMediaRegistrar = container.Resolve<IOpenMediaRegistrar>();

            // The resolved model instance is what gets registered as the prototype.
            workspaceManager.RegisterPrototype(container.Resolve<IMediaCompareModel>());           
            // The hint counts only IVolumeContainer items. Exactly two volumes gives 150; one,
            // three or none gives 300.
            workspaceSideSorter.RegisterWorkspaceType("CompareDesk", media => media.OfType<IVolumeContainer>().Count() == 2 ? 150 : 300);
            
            // "CompareDesk" must match the key given to the sorter and navigation registrar.
            openMediaRegistrar.RegisterWorkspaceInOpenMediaControl(
                "CompareDesk",
                OpenMediaCategories.Exam,
                Resources.FriendlyTypeName,
                ModuleResources.IconCompareDesk,
                null,
                Resources.Tooltip_EnabledViewInCompare,
                Resources.Tooltip_DisabledViewInCompare,
                Resources.FriendlyTypeNameWithHyphen);

            var workspaceNavigationRegistrar = container.Resolve<IMediaWorkspaceNavigationRegistrar>();
            workspaceNavigationRegistrar.RegisterWorkspaceForMediaWorkspaceNavigation(
                "CompareDesk",
                OpenMediaCategories.Exam,
                Resources.FriendlyTypeName,
                ModuleResources.IconCompareDesk);

            // The three services resolved above are released only after every registration that
            // uses them is finished.
            container.Teardown(workspaceManager);
            container.Teardown(workspaceSideSorter);
            container.Teardown(openMediaRegistrar);
        }
    }
}
