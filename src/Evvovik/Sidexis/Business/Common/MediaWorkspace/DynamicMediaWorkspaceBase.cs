using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Business.MediaManagement.MediaBase;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Tools.Extensions;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Tools;
using Evvovik.Sidexis.Business.Common.Viewsets;

namespace Evvovik.Sidexis.Business.Common.MediaWorkspace
{
    /// <summary>
    ///   Base class for all media workspaces which display media.
    /// </summary>
    public abstract class DynamicMediaWorkspaceBase : SidexisMediaWorkspaceBase, IDynamicMediaWorkspaceBase
    {
        #region Fields

        private readonly IMediaFrameVolProjectionMapper _mediaFrameVolProjectionMapper;
        private readonly IMediaManager _mediaManager;
        private readonly ViewsetScanModelFinder _viewsetScanModelFinder;

        #endregion

        #region Constructors

        /// <summary>
        ///   Initializes a new instance of the <see cref="DynamicMediaWorkspaceBase" /> class.
        /// </summary>
        /// <param name="diArgs">The base class DI arguments.</param>
        /// <param name="mediaFrameVolProjectionMapper">The projection mapper.</param>
        /// <param name="mediaManager">The media manager.</param>
        /// <param name="viewsetScanModelFinder">The viewset scan model finder.</param>
        /// <param name="logicalTypeName">The logical type name.</param>
        /// <param name="logicalCategoryName">The logical category name.</param>
        /// <param name="title">The title.</param>
        protected DynamicMediaWorkspaceBase(SidexisMediaWorkspaceBaseDIArgs diArgs,
            IMediaFrameVolProjectionMapper mediaFrameVolProjectionMapper,
            IMediaManager mediaManager,
            ViewsetScanModelFinder viewsetScanModelFinder,
            string logicalTypeName,
            string logicalCategoryName,
            string title)
            : base(diArgs, logicalTypeName, logicalCategoryName, title)
        {
            _mediaFrameVolProjectionMapper = mediaFrameVolProjectionMapper;
            _mediaManager = mediaManager;
            _viewsetScanModelFinder = viewsetScanModelFinder;
        }

        #endregion Constructors

        #region Properties

        protected IMediaFrameVolProjectionMapper MediaFrameVolProjectionMapper
        {
            get { return _mediaFrameVolProjectionMapper; }
        }

        protected IMediaManager MediaManager
        {
            get { return _mediaManager; }
        }

        #endregion

        #region Implementation of IDynamicMediaWorkspaceBase

        /// <summary>
        /// A <see cref="IMediaFrameVolProjection"/> on the current workspace can be replaced by another <see cref="IMediaFrameVolProjection"/> with a different <see cref="MFType"/> but the based on the same <see cref="IVolumeModel"/>.
        /// </summary>
        public void ChangeMediaFrame(IMediaFrameModel frameToChange, MFType newMediaFrameType)
        {
            // Any active interaction other than NoSpecificInteraction is reset before the override
            // replaces the frame.
            if(Interaction != null && !(Interaction is NoSpecificInteraction))
                {
                    SetInteraction(new NoSpecificInteraction());
                }
            ChangeMediaFrameOverride(frameToChange, newMediaFrameType);
        }


        /// <remarks>
        ///   CAUTION: All frame-specific information (e.g. toolstate of a panoramic frame -> MFPanoramic) is not copied to the new frame.
        /// </remarks>
        protected abstract void ChangeMediaFrameOverride(IMediaFrameModel frameToChange, MFType newMediaFrameType);

        /// <summary>
        /// A <see cref="IMediaFrameVolProjection"/> on the current workspace can be replaced by another <see cref="IMediaFrameVolProjection"/> with a different <see cref="MFType"/> but the based on the same <see cref="IVolumeModel"/>.
        /// </summary>
        public abstract bool CanChangeMediaFrame(IMediaFrameModel frameToChange, MFType newMediaFrameType);

        /// <summary>
        /// Whether the given frame on this workspace is a <see cref="IMediaFrameVolProjection"/> that can be changed to a
        /// display of type <paramref name="newMediaFrameType"/>: the resolved type must differ from the frame's, and its
        /// projection must be the frame's or one the factory can create a frame for. Non-volume projection frames cannot
        /// be changed.
        /// </summary>
        protected bool CanChangeVolumeProjectionFrame(IMediaFrameModel frameToChange, MFType newMediaFrameType)
        {
            // can be null (if not located on the workspace)
            if (frameToChange == null || !MediaFrames.Contains(frameToChange))
            {
                // A null frame, or one not on this workspace, can never be changed.
                return false;
            }

            MFType mfType;
            if (!MediaFrameTypeConfiguration.TryDetermineMFType(frameToChange.MediaRoot, newMediaFrameType, out mfType))
            {
                return false;
            }

            // The projection type is taken from the resolved MFType, not from the requested one.
            var projectionType = mfType.ToVolumeProjectionType();


            var volFrame = frameToChange as IMediaFrameVolProjection;
            // Only volume projection frames qualify, and only when the resolved type differs from
            // the current one. A matching projection type is accepted directly; otherwise the
            // factory must be able to create a frame for that projection.
            return volFrame != null && volFrame.GetMFType() != mfType &&
                (volFrame.ProjectionType == projectionType ||
                MediaFrameFactory.CanCreateFrame(frameToChange.MediaRoot, projectionType.ToMFType()));
        }

        /// <summary>
        /// Implements the logic to actually replace the frame instance in the workspace.
        /// </summary>
        protected abstract void DoReplaceFrame(IMediaFrameModel oldFrame, IMediaFrameModel newFrame);

        #endregion Implementation of IDynamicMediaWorkspaceBase

        #region Overrides of MediaWorkspaceBase

        /// <summary>
        ///   Gets the exportable image views.
        /// </summary>
        public override IEnumerable<ExportableImageViewInfo> ExportableImageViewInfo
        {
            get
            {
                // The frame list is copied when the property is read, so later changes to
                // MediaFrames do not affect an enumeration that is already in progress.
                return MediaFrames.ToList().Select(
                    frame =>
                        new ExportableImageViewInfo(
                            frame.Guid,
                            frame.MediaRoot,
                            _mediaDescriptorNameResolver.ShortName(frame.MediaRoot.MediaDescriptor, null),
                            frame.GetMFType().ToTextResource(),
                            LogicalTypeName,
                            Title,
                            BuildExportableImageViewTitle(frame),
                            this));
            }
        }

        /// <summary>
        ///   Restores the frames given the <paramref name="restoreInfos" />, which
        ///   describe the frames that need to be restored.
        /// </summary>
        /// <param name="restoreInfos">
        ///   The frames to restore, along with how to restore them
        ///   <see cref="IEnumerable{T}">IMediaFrameModel</see>
        ///   .
        /// </param>
        /// <returns>
        ///   A <see cref="WorkspaceRestorationResult" /> which indicates the success of the operation.
        /// </returns>
        protected sealed override WorkspaceRestorationResult RestoreFrames(
            IEnumerable<FrameRestorationResult> restoreInfos)
        {
            // Materialized once so the hook and both queries below work on the same snapshot and
            // the source is enumerated only once.
            var infosList = restoreInfos.ToList(); 
            OnBeforeRestoringFrames(infosList);
            var issues = new List<WorkspaceRestorationIssue>();
            var validFrames = infosList
                .Where(i => !i.HasError)
                .Select(i => i.Frame)
                .ToList();

            // Despite its name, this holds the frames that are actually restored: no error, a
            // media root present, not deleted, and either not hidden or hidden while the filter
            // shows deleted data. Only these frames are checked for memory, locked and added.
            var invalidFrames = infosList
                .Where(item => !item.HasError)
                .Select(item => item.Frame)
                .Where(
                    item =>
                        item.MediaRoot != null && !item.MediaRoot.IsDeleted &&
                        (!item.MediaRoot.IsHidden || MediaFilter.ShowDeletedData))
                .ToList();
            //// Initial check so that we may skip expensive operations.
            //// It may happen that the total sum is enough, but a single media was not found and enough memory is not available anymore
            //// If this is the case, restore quits anyway (e.g. failed to lock media) or the system behaves badly and cannot be avoided since it would require too mush communication with the data lifecylce manager
            if(!IsEnoughMemoryAvailableToOpenMedia(invalidFrames.Select(it => it.MediaRoot)))
            {
                issues.Add(WorkspaceRestorationIssue.CannotAllocateMemory);
                return new WorkspaceRestorationResult(false, issues);
            }

            // Viewset scan models found for these roots are locked together with them, but they
            // were not part of the memory check above.
            var mediaRoots = invalidFrames.Select(it => it.MediaRoot).ToList();
            mediaRoots.AddRange(_viewsetScanModelFinder.FindViewsetScanModels(mediaRoots));
            // On a lock failure this returns before anything is added, so the workspace keeps its
            // previous frames.
            if (!TryLockMedia(mediaRoots, false))
            {
                issues.Add(WorkspaceRestorationIssue.CannotLockMedia);
                return new WorkspaceRestorationResult(false, issues);
            }

            // Frames are added before the hook runs, so overrides of OnRestoredFramesAdded already
            // see them in MediaFrames.
            MediaFramesInternal.AddRange(invalidFrames);
            OnRestoredFramesAdded(invalidFrames);

            // Error-free frames that were left out because their media is deleted or hidden are
            // reported as MediaDeleted. The success flag is true only if at least one
            // frame was added.
            if (validFrames.Any(item => item.MediaRoot != null && (item.MediaRoot.IsDeleted || (item.MediaRoot.IsHidden && !MediaFilter.ShowDeletedData))))
            {
                return new WorkspaceRestorationResult(invalidFrames.Any(),
                      IEnumerableExtensions.AsEnumerable(WorkspaceRestorationIssue.MediaDeleted));
            }

            // An empty input, or one where every frame was filtered out, gives false with no
            // issues.
            return new WorkspaceRestorationResult(invalidFrames.Any(), Enumerable.Empty<WorkspaceRestorationIssue>());
        }

        /// <summary>
        /// Called before restoring the frames
        /// </summary>
        /// <param name="infosList">The frame</param>
        protected virtual void OnBeforeRestoringFrames(IReadOnlyCollection<FrameRestorationResult> infosList)
        {
        }

        /// <summary>
        /// Called after the valid frames to restore have been added
        /// </summary>
        /// <param name="validFrames">The restored frames</param>
        protected virtual void OnRestoredFramesAdded(IReadOnlyCollection<IMediaFrameModel> validFrames)
        {
        }

        /// <summary>
        /// Is executed if a new object has been assigned to <see cref="P:VelnoLin.Business.MediaManagement.Contracts.IMediaSummaryContainerModel.MediaSummaryContainer" />
        /// </summary>
        protected override void UpdateMedia()
        {
            // The base update runs first so MediaFrames reflects the new container before it is
            // tested for emptiness.
            base.UpdateMedia();

            // if no more media, reset the interaction (but only if not already None)
            if(!MediaFrames.Any && !(Interaction is NoSpecificInteraction))
            {
                SetInteraction(new NoSpecificInteraction());
            }
        }

        /// <summary>
        /// Changes a current media frame.
        /// The frame is changed only if it is of type <see cref="IMediaFrameVolProjection" /> and it is part of
        /// the <see cref="MediaFrames" /> collection.
        /// </summary>
        protected IMediaFrameModel DoChangeMediaFrame(IMediaFrameModel mediaFrameModel, MFType mediaFrameChangeType)
        {
            var mediaFrameVolProjection = mediaFrameModel as IMediaFrameVolProjection;

            // Returns null for frames that are not volume projections or are not in this
            // workspace, so callers must handle null.
            if (mediaFrameVolProjection == null || !MediaFrames.Contains(mediaFrameVolProjection))
            {
                return null;
            }

            return ChangeCurrentMediaFrameOfWorkspace(mediaFrameVolProjection, mediaFrameChangeType);
        }

        #endregion Overrides of MediaWorkspaceBase

        #region Private methods

        private string BuildExportableImageViewTitle(IMediaFrameModel frame)
        {
            if (frame.MediaRoot is VolumeModel)
            {
                // Volume frames are prefixed with their view type, since one volume can appear in
                // several frames, e.g. "<type text> <timestamp>". Other media use only the
                // creation time, formatted in the current UI culture.
                return frame.GetMFType().ToTextResource() + " " + frame.MediaRoot.CreationTimeStamp.ToString(CultureInfo.CurrentUICulture);
            }
            return frame.MediaRoot.CreationTimeStamp.ToString(CultureInfo.CurrentUICulture);
        }

        private IMediaFrameModel ChangeCurrentMediaFrameOfWorkspace(IMediaFrameVolProjection mediaFrameVolProjection,
            MFType mediaFrameChangeType)
        {
            // The cast throws InvalidCastException if the factory returns a frame for this type
            // that is not an IMediaFrameVolProjection.
            var newFrame = (IMediaFrameVolProjection)MediaFrameFactory.CreateFrame(mediaFrameVolProjection.MediaRoot,
                mediaFrameChangeType);
            // The current frame is cleared before the replacement and set again only after
            // mapping. This keeps CurrentMediaFrame from pointing at the old frame once it has
            // left the workspace, and makes the new frame current only once its state is mapped.
            var isCurrentFrame = CurrentMediaFrame == mediaFrameVolProjection;

            if (isCurrentFrame)
            {
                CurrentMediaFrame = null;
            }

            DoReplaceFrame(mediaFrameVolProjection, newFrame);

            // Mapping runs after DoReplaceFrame, with the old frame as source and the new frame as
            // target.
            MediaFrameVolProjectionMapper.Map(mediaFrameVolProjection, newFrame);

            if (isCurrentFrame)
            {
                CurrentMediaFrame = newFrame;
            }

            return newFrame;
        }

        #endregion Private methods

        #region IViewDirectionProvider Members

        /// <summary>
        ///   Returns rotation information.
        /// </summary>
        /// <returns>
        ///   An instance of <see cref="Vector3D"/> if rotation information was found, or <see langword="null"/> otherwise.
        /// </returns>
        public Vector3D? TryGetRotationVector()
        {
            var frame = CurrentMediaFrame;
            if (frame == null)
            {
                return null;
            }

            // When the current frame is not a 3D frame, the first 3D frame in the workspace that
            // shows the same media root provides the rotation.
            var rotation = frame as IMediaFrameVol3DModel ??
                            MediaFrames.OfType<IMediaFrameVol3DModel>().FirstOrDefault(it => it.MediaRoot == frame.MediaRoot);
            
            // There is no 3D frame for this media, so no view direction is known.
            if (rotation == null)
            {
                return null;
            }

            // U, V and Z of the rotation become X, Y and Z of the vector.
            return new Vector3D(rotation.Rotation.U, rotation.Rotation.V, rotation.Rotation.Z);
        }

        #endregion
    }
}
