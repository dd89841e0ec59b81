using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using Evvovik.Api.Planning.V3.Internal.Other;
using Evvovik.Api.Planning.V3.MediaModelTypes;
using Evvovik.Api.Planning.V3.Runtime.Media;
using Evvovik.Api.Planning.V3.Runtime.QueryService;
using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;
using IMediaFactory = Evvovik.Api.Planning.V3.Runtime.Media.IMediaFactory;


namespace Evvovik.Api.Planning.V3.Internal.MediaManagement
{
    /// <summary>
    /// Media factory that loads media without applying any media locks.
    /// </summary>
    internal class MediaFactoryWithoutLocks : MediaFactoryBase, IMediaFactory
    {
        public MediaFactoryWithoutLocks
        (
            VolumeHeaderDataCache      volumeHeaderDataCache,
            IMediaManager              mediaManager,
            IQueryService              queryService,
            IMediaEraserWorkflow       mediaEraser
        )
        : base(volumeHeaderDataCache, mediaManager, queryService, mediaEraser)
        {

        }



        protected override void OnBeforeLoading(IMediaBaseModel mbm)
        {
        }

        protected override void OnLoadFailed(IMediaBaseModel mbm)
        {
        }

        /// <summary>
        /// The unlockable media handle is ignored here, so nothing is left to unlock after loading.
        /// </summary>
        protected override void OnLoaded(IMediaBaseModel mbm, UnlockableMedia unlockableMedia)
        {
        }
    }
}
