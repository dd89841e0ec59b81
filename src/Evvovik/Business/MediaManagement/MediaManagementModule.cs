/*
 * Registers the media-management models and gallery visibility controllers as singletons in three
 * container phases. Interface mappings come first, then MediaManagementModel is also registered as
 * IMediaManagementModel and resolved, and the post-initialization phase resolves the two
 * visibility controllers and the model so that they are created at start-up rather than on first
 * use.
 */
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Business.MediaManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Business.MediaManagement
{
    [FenterixModule(ModuleName = "Business.MediaManagement")]
    public class MediaManagementModule : FenterixModuleBase
    {
        public override void OnPreInitialization(IFenterixContainer container)
        {
            // The media-management model is exposed to the workflow as the media-selection step
            // context here, before its IMediaManagementModel registration in OnInitialization.
            container.RegisterSingletonInstance<IMediaSelectionWorkflowStepContext, MediaManagementModel>();
            container.RegisterSingletonInstance<IMediaGalleryModel, MediaGalleryModel>();
            container.RegisterSingletonInstance<ISessionGalleryModel, SessionGalleryModel>();
            container.RegisterSingletonInstance<IMediaGalleryVisibilityController, MediaGalleryVisibilityController>();
            container.RegisterSingletonInstance<ISessionGalleryVisibilityController, SessionGalleryVisibilityController>();
            container.RegisterSingletonInstance<MediaManagementLayoutManager>();
        }

        public override void OnInitialization(IFenterixContainer container)
        {
            container.RegisterAndResolveSingletonInstance(typeof(MediaManagementModel), typeof(IMediaManagementModel));
        }

        public override void OnPostInitialization(IFenterixContainer container)
        {
            // These results are discarded; the calls exist only to force construction of the
            // singletons.
            container.Resolve<IMediaGalleryVisibilityController>();
            container.Resolve<ISessionGalleryVisibilityController>();
            container.Resolve<IMediaManagementModel>();
        }
    }
}
