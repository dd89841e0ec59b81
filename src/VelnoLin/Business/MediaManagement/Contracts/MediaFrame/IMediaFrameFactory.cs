/*
 * Maps media model types, media instances or summary container types to frame types, each with an
 * optional volume projection hint, and creates, populates and copies frames. Every lookup comes in
 * a Try form and a Get form. Creation can go straight from a type or from media, and memory cost
 * and feasibility checks come in the same shape as the create calls.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Extensions.Memory;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame
{
    public interface IMediaFrameFactory
    {
        /// <summary>
        /// The hint defaults to null. When set, it names the VolumeProjectionType the caller wants,
        /// so one volume media type can resolve to different frame types, such as slice or
        /// panorama.
        /// </summary>
        Type TryGetFrameType(Type mediaBaseModelType, VolumeProjectionType? volumeProjectionHint = default);

        /// <summary>
        /// Same lookup, keyed by an IMediaSummaryContainer type instead of a media model type.
        /// </summary>
        Type TryGetFrameTypeByMediaSummaryContainerType(Type mediaSummaryContainerType, VolumeProjectionType? volumeProjectionHint = default);

        Type GetFrameType(Type mediaBaseModelType, VolumeProjectionType? volumeProjectionHint = default);

        Type TryGetFrameType(IMediaBaseModel baseModel, VolumeProjectionType? volumeProjectionHint = default);

        Type GetFrameType(IMediaBaseModel mediaModel, VolumeProjectionType? volumeProjectionHint = default);

        IMediaFrameModel CreateNew(Type mediaFrameType);

        /// <summary>
        /// Together with AddDefaultAnnotations, this splits CreateNew into two steps: build a bare
        /// frame first, then add the default annotations separately.
        /// </summary>
        IMediaFrameModel CreateNewWithoutDefaultAnnotations(Type mediaFrameType);

        void AddDefaultAnnotations(IMediaFrameModel frame);

        IMediaFrameModel CreateNewForMedia(Type mediaBaseModelType, VolumeProjectionType? volumeProjectionHint = default);

        /// <summary>
        /// Creates a frame for the given media and sets that media on it in one call;
        /// CanCreateNewAndSetMedia is the matching check.
        /// </summary>
        IMediaFrameModel CreateNewAndSetMedia(IMediaBaseModel media, VolumeProjectionType? volumeProjectionSceneHint = default);

        bool CanCreateNewAndSetMedia(IMediaBaseModel media, VolumeProjectionType? volumeProjectionSceneHint = default);
        
        /// <summary>
        /// Determines whether a new media frame can be created and its media set that is identified with <see cref="IMediaSummaryContainer"/>
        /// </summary>
        /// <returns><c>true</c> if a frame can be created and its media set; otherwise, <c>false</c>.</returns>
        bool CanCreateNewAndSetMedia(IMediaSummaryContainer mediaSummaryContainer, VolumeProjectionType? volumeProjectionSceneHint = default);

        /// <summary>
        /// Frame-level counterpart of IMediaFrameModel.CalcSetMediaRootMemCost, returning memory
        /// cost tokens before CreateNewAndSetMedia runs.
        /// </summary>
        IEnumerable<MemCostToken> CalcCreateNewAndSetMediaMemCost(IMediaBaseModel media, VolumeProjectionType? volumeProjectionType = default);

        /// <summary>
        /// IMediaFrameModel.CopyTo offers the same transfer onto a target frame that already
        /// exists.
        /// </summary>
        IMediaFrameModel Copy(IMediaFrameModel source);
    }
}
