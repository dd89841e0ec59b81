/*
 * Fills in MediaFactoryBase's hooks so that every load is guarded by a media lock. Before loading,
 * the model is locked through MediaLockHelper and the unlock action is stored on the model's mixin
 * as a MediaLockContext. If loading fails, that action is run and the context removed. If loading
 * succeeds, the action is handed to the result through EnableUnlockMedia and the context removed,
 * so the lock stays held until the result's owner releases it.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.Mixins;
using Evvovik.Api.Planning.V3.Internal.Other;
using Evvovik.Api.Planning.V3.MediaModelTypes;
using Evvovik.Api.Planning.V3.Runtime.Media;
using Evvovik.Api.Planning.V3.Runtime.QueryService;
using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;

namespace Evvovik.Api.Planning.V3.Internal.MediaManagement
{
    internal class MediaFactoryWithLocks : MediaFactoryBase, IMediaFactoryWithLocks
    {
        private readonly MediaLockHelper _mediaLockHelper;

        public MediaFactoryWithLocks(VolumeHeaderDataCache volumeHeaderDataCache, IMediaManager mediaManager, MediaLockHelper mediaLockHelper, IQueryService queryService, IMediaEraserWorkflow mediaEraser 
            ) : base(volumeHeaderDataCache, mediaManager, queryService, mediaEraser)
        {
            _mediaLockHelper = mediaLockHelper;
        }

        protected override void OnBeforeLoading(IMediaBaseModel mbm)
        {
            SetContext(mbm);
        }

        protected override void OnLoadFailed(IMediaBaseModel mbm)
        {
            UnlockAndRemoveContext(mbm);
        }

        protected override void OnLoaded(IMediaBaseModel mbm, UnlockableMedia unlockableMedia)
        {
            // The context must still be present here. SetContext stored it, and only OnLoadFailed
            // removes it earlier.
            var unlockAction = GetContext(mbm);
            unlockableMedia.EnableUnlockMedia(unlockAction);
            RemoveContext(mbm);
        }

        private void SetContext(IMediaBaseModel mbm)
        {
            // Lock throws MediaLockedException when another station holds the media. No context is
            // set then, and the base class does not call OnLoadFailed.
            var unlockAction = _mediaLockHelper.Lock(mbm);
            mbm.Mixin().Set(new MediaLockContext(unlockAction));
        }

        private static Action GetContext(IMediaBaseModel mbm)
        {
            return mbm.Mixin().Get<MediaLockContext>().UnlockAction;
        }

        private static void UnlockAndRemoveContext(IMediaBaseModel mbm)
        {
            // This releases the hold taken in SetContext before the context is dropped, so a
            // failed load leaves no lock behind.
            mbm.Mixin().Get<MediaLockContext>().UnlockAction();
            RemoveContext(mbm);
        }

        private static void RemoveContext(IMediaBaseModel mbm)
        {
            mbm.Mixin().Remove<MediaLockContext>();
        }
    }
}
