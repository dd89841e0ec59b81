/*
 * Template for loading a volume tree or a single extension payload. Subclasses get three hooks
 * around each load. OnBeforeLoading runs once the model has been found. OnLoadFailed runs if
 * loading throws, and the exception is then rethrown. OnLoaded receives the finished result before
 * it is returned. The existence checks come before any hook, so a missing volume or extension
 * model throws without calling any hook.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using Evvovik.Api.Planning.V3.Internal.Other;
using Evvovik.Api.Planning.V3.MediaModelTypes;
using Evvovik.Api.Planning.V3.Runtime.QueryService;
using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;

namespace Evvovik.Api.Planning.V3.Internal.MediaManagement
{
    internal abstract class MediaFactoryBase
    {
        private readonly VolumeHeaderDataCache _volumeHeaderDataCache;
        private readonly IMediaManager _mediaManager;
        private readonly IQueryService _queryService;
        private readonly IMediaEraserWorkflow _mediaEraser;

        /// <summary>
        /// Hooks run in this order: before loading first, then either load-failed or loaded, never
        /// both for the same load.
        /// </summary>
        protected abstract void OnBeforeLoading(IMediaBaseModel mbm);
        protected abstract void OnLoadFailed(IMediaBaseModel mbm);
        protected abstract void OnLoaded(IMediaBaseModel mbm, UnlockableMedia unlockableMedia);

        protected MediaFactoryBase(VolumeHeaderDataCache volumeHeaderDataCache, IMediaManager mediaManager, IQueryService queryService, IMediaEraserWorkflow mediaEraser)
        {
            _volumeHeaderDataCache = volumeHeaderDataCache;
            _mediaManager = mediaManager;
            _queryService = queryService;
            _mediaEraser = mediaEraser;
        }

        public VolumeMediaData LoadVolume(Guid volumeGuid)
        {
            // The volume must be known to the query service; the media manager is asked for the
            // model only after this check passes.
            var volume = _queryService.TryGetVolume(volumeGuid);
            if (volume == null)
                throw new Exception($"There is no volume present with guid {volumeGuid}.");
            
            var volumeModel = _mediaManager.GetMediaModel<IVolumeModel>(volumeGuid);
            // OnBeforeLoading sits outside the try block. If it throws, OnLoadFailed is not called
            // for that model.
            OnBeforeLoading(volumeModel);

            try
            {
                // LoadTree returns the loaded model, which replaces the reference. If it throws,
                // OnLoadFailed receives the unloaded model.
                volumeModel = (IVolumeModel)_mediaManager.LoadTree(volumeModel);
            }
            catch (Exception)
            {
                OnLoadFailed(volumeModel);
                throw;
            }

            // The header may be null when the gateway has no header for this volume.
            var volumeHeader = _volumeHeaderDataCache.Get(volumeGuid);

            var volumeMediaData = new VolumeMediaData(volumeModel, volume, volumeHeader);
            OnLoaded(volumeModel, volumeMediaData);
            return volumeMediaData;
        }

        public ExtensionModelBag<TModel> LoadExtensionModel<TModel>(Guid extensionMediaGuid)
        {
            var extensionModel = _mediaManager.GetMediaModel<IExtensionMediaModel>(extensionMediaGuid);
            // A null model fails the type pattern just as a model of another type does, so both
            // throw this exception.
            if (!(extensionModel is WrappingMediaBaseModel wrappingMbm))
                throw new Exception($"There is no extension model found with guid {extensionMediaGuid}.");
            
            OnBeforeLoading(wrappingMbm);

            try
            {
                wrappingMbm.Load();

                // The payload type check is inside the try block, so a wrong payload type also
                // triggers OnLoadFailed before the exception propagates.
                if (!(wrappingMbm.Payload is TModel))
                {
                    throw new Exception("The payload of the media base model is not of type " + typeof(TModel).Name);
                }
            }
            catch (Exception)
            {
                OnLoadFailed(wrappingMbm);
                throw;
            }

            var extensionMedia = _queryService.GetExtensionMedia<TModel>(extensionMediaGuid);

            // The delete callback captures wrappingMbm and passes true to DeleteMedia. It runs
            // only when the bag's owner invokes it.
            var extensionModelData = new ExtensionModelBag<TModel>((TModel) wrappingMbm.Payload, extensionMedia, () => _mediaEraser.DeleteMedia(wrappingMbm, true));
            OnLoaded(wrappingMbm, extensionModelData);
            return extensionModelData;
        }
    }
}
