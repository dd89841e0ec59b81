/*
 * Implements the media frame factory contract without producing any frames: every frame type
 * lookup, whether keyed by model type, model instance or summary container type, returns null,
 * every creation or copy method returns null, both capability checks return false, and the memory
 * cost estimate is an empty sequence. AddDefaultAnnotations leaves the frame unchanged, and the
 * volume projection hints are accepted but never read.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Exceptions;
using VelnoLin.Tools.Extensions.Memory;

namespace WELVEZA.Dummies
{
    public class MediaFrameFactoryDummy : IMediaFrameFactory
    {
        public Type TryGetFrameType(Type mediaBaseModelType, VolumeProjectionType? volumeProjectionHint)
        {
            return null;
        }

        public Type TryGetFrameTypeByMediaSummaryContainerType(Type mediaSummaryContainerType, VolumeProjectionType? volumeProjectionHint)
        {
            return null;
        }

        /// <inheritdoc />
        public Type GetFrameType(Type mediaBaseModelType, VolumeProjectionType? volumeProjectionHint)
        {
            return null;
        }

        /// <inheritdoc />
        public Type TryGetFrameType(IMediaBaseModel baseModel, VolumeProjectionType? volumeProjectionHint)
        {
            return null;
        }

        /// <inheritdoc />
        public Type GetFrameType(IMediaBaseModel mediaModel, VolumeProjectionType? volumeProjectionHint)
        {
            return null;
        }

        /// <inheritdoc />
        public IMediaFrameModel CreateNew(Type mediaFrameType)
        {
            return null;
        }

        /// <inheritdoc />
        public IMediaFrameModel CreateNewWithoutDefaultAnnotations(Type mediaFrameType)
        {
            return null;
        }

        /// <inheritdoc />
        public void AddDefaultAnnotations(IMediaFrameModel frame)
        {

        }

        /// <inheritdoc />
        public IMediaFrameModel CreateNewForMedia(Type mediaBaseModelType, VolumeProjectionType? volumeProjectionHint)
        {
            return null;
        }

        /// <inheritdoc />
        public IMediaFrameModel CreateNewAndSetMedia(IMediaBaseModel media, VolumeProjectionType? volumeProjectionSceneHint)
        {
            return null;
        }

        /// <inheritdoc />
        public bool CanCreateNewAndSetMedia(IMediaBaseModel media, VolumeProjectionType? volumeProjectionSceneHint)
        {
            return false;
        }

        /// <inheritdoc />
        public bool CanCreateNewAndSetMedia(IMediaSummaryContainer mediaSummaryContainer, VolumeProjectionType? volumeProjectionSceneHint)
        {
            return false;
        }

        /// <inheritdoc />
        public IEnumerable<MemCostToken> CalcCreateNewAndSetMediaMemCost(IMediaBaseModel media, VolumeProjectionType? volumeProjectionHint)
        {
            yield break;
        }

        /// <inheritdoc />
        public IMediaFrameModel Copy(IMediaFrameModel source)
        {
            return null;
        }
    }
}
