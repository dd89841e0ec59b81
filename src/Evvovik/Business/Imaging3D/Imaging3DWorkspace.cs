/*
 * Manages a 3D examination workspace that shows one volume through a layout of media frames, built
 * by a layout helper for a chosen modus. Media enters through Add, which checks suitability and
 * memory, locks the volume and builds the layout. It can also enter by restoration: RestoreFrames
 * stores validated frames in _restoreInfo, and RestoreWorkspace, run by the metadata map after the
 * stored modus is read, turns them into a layout. Each place that builds a new layout also clears
 * and refills MediaFramesInternal from it. Interaction changes are pushed to every frame; the view
 * is created lazily in Show and torn down in OnClosing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement;
using VelnoLin.Business.MediaManagement.Annotations;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using static VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents;
using VelnoLin.Business.MediaManagement.Contracts.Exceptions;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Business.MediaManagement.MediaBase.Memory;
using VelnoLin.Business.MediaManagement.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.MediaSession;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Base;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Extensions.Progress;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.TypeMapping;
using Evvovik.Business.Imaging3D.Contracts;
using Evvovik.Imaging3D.Resources.Properties;
using Evvovik.Presentation.Imaging3D.Contracts;
using Evvovik.Sidexis.Business.Common;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.MediaSummaryContainer;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Tools;
using Evvovik.Sidexis.Common.Resources;

namespace Evvovik.Business.Imaging3D
{
    public class Imaging3DWorkspace : SidexisMediaWorkspaceBase, IImaging3DWorkspace
    {
        /// <summary>
        /// Held only by Add in this class; ChangeModus and RestoreWorkspace replace the layout
        /// without taking it.
        /// </summary>
        private readonly object _addLock = new object();

        /// <summary>
        /// Modus reports this value while no layout exists, so the first Add, CanAdd and
        /// suitability checks all work against an MPR layout.
        /// </summary>
        private const Imaging3DLayoutModus DEFAULT_MODUS = Imaging3DLayoutModus.Mpr;

        private readonly ILayoutManager _layoutManager;

        private readonly IMediaManager _mediaManager;

        private readonly IFenterixEventAggregator _eventAggregator;

        /// <summary>
        /// Carries the stored modus and the validated frames from RestoreFrames and the metadata
        /// map to RestoreWorkspace.
        /// </summary>
        private readonly Imaging3DWorkspaceRestoreInfo _restoreInfo;

        private readonly IUserInputController _userInputController;

        private readonly Func<IProgressSequence> _progressSequenceFactory;

        private readonly Func<IImaging3DWorkspace> _workspaceFactory;

        private readonly IFenterixFeatureInfo _featureInfo;

        /// <summary>
        /// Created on the first Show and reused afterwards; OnClosing unregisters it but keeps the
        /// reference.
        /// </summary>
        private LayoutableView _view;

        /// <summary>
        /// Builds layouts and layout providers from the injected factory and frame mapper; it is
        /// disposed in OnClosing.
        /// </summary>
        private readonly LayoutHelper _layoutHelper;

        public Imaging3DWorkspace(
            SidexisMediaWorkspaceBaseDIArgs mediaBaseDiArgs,
            IImaging3DLayoutProviderFactory imaging3DLayoutProviderFactory,
            IFenterixEventAggregator eventAggregator,
            ILayoutManager layoutManager,
            IMediaFrameVolProjectionMapper frameMapper,
            IMediaManager mediaManager,
            IUserInputController userInputController,
            Func<IProgressSequence> progressSequenceFactory,
            Func<IImaging3DWorkspace> workspaceFactory,
            IFenterixFeatureInfo featureInfo)
            : base(mediaBaseDiArgs, "Examination3D", "Evvovik", Resources.ExaminationDeskFriendlyTypeName)
        {
            _userInputController = userInputController;
            _progressSequenceFactory = progressSequenceFactory;
            _workspaceFactory = workspaceFactory;
            _featureInfo = featureInfo;

            _eventAggregator = eventAggregator;
            _layoutManager = layoutManager;
            _mediaManager = mediaManager;
            // Exists from construction so RestoreFrames and the map actions can write into it
            // before any layout is built.
            _restoreInfo = new Imaging3DWorkspaceRestoreInfo();
            _layoutHelper = new LayoutHelper(imaging3DLayoutProviderFactory, frameMapper);
        }

        // ReSharper disable once UnusedMember.Local
        private static void DefineMapV1()
        {
            // Only Modus is persisted. On load the first action copies the stored modus into
            // _restoreInfo and the second builds the layout, so the two ActionTo calls must stay
            // in this order because RestoreWorkspace reads _restoreInfo.Modus.
            MetaDataMapper.DefineMap<Imaging3DWorkspace>(1, "Evvovik.Business.Imaging3D.Imaging3DWorkspace", true)
                .Prop(
                    i => i.Modus,
                    null)
                .ActionTo((meta, i) => i._restoreInfo.Modus = meta.GetValue(() => i.Modus, MetaDataMapper))
                .ActionTo((meta, i) => i.RestoreWorkspace());

        }

        /// <summary>
        /// Runs the map definition through the mapper initialization attribute, which keeps
        /// DefineMapV1 reachable.
        /// </summary>
        [MapperInitialization]
        private static void InitializeMapper()
        {
            DefineMapV1();
        }

        /// <summary>
        /// Gets the layout.
        /// Can be null.
        /// </summary>
        /// <value>The layout.</value>
        public IImaging3DLayout Layout
        {
            get { return _layout; }
            // The setter is private; the layout is replaced only by ChangeModus, Add,
            // RestoreWorkspace and OnClosing.
            private set { CompareSetRaiseProperty(ref _layout, value, () => Layout); }
        }

        private IImaging3DLayout _layout;

        /// <summary>
        /// Determines wether all annotations are hidden or not.
        /// </summary>
        /// <value><c>true</c> if the annotations are hidden; otherwise, <c>false</c>.</value>
        public bool IsAnnotationHidden
        {
            get { return _isAnnotationHidden; }
            set
            {
                CompareSetRaiseProperty(ref _isAnnotationHidden, value, () => IsAnnotationHidden);

                // Visibility is pushed to the frames on every set, even when the value is
                // unchanged, so annotations created since the last set also receive the current
                // flag.
                UpdateAnnotationsVisibility();
            }
        }

        private bool _isAnnotationHidden;

        /// <summary>
        /// Gets the modus.
        /// </summary>
        /// <value>The modus.</value>
        public Imaging3DLayoutModus Modus
        {
            // Without a layout this yields DEFAULT_MODUS; once a layout exists it follows the
            // layout's own modus.
            get { return Layout.GetValueOrDefault(i => i.Modus, DEFAULT_MODUS); }
        }

        public void ChangeModus(Imaging3DLayoutModus imaging3DLayoutModus)
        {
            // A modus can only be changed after media has been added, and asking for the current
            // modus does nothing.
            if (Layout == null || Layout.Modus == imaging3DLayoutModus)
            {
                return;
            }

            // The interaction is reset while the old frames are still in MediaFrames, so
            // InteractionContextChanged hands NoSpecificInteraction to those frames before they
            // are dropped.
            if (Interaction != null && !(Interaction is NoSpecificInteraction))
            {
                SetInteraction(new NoSpecificInteraction());
            }

            // The using block disposes the progress sequence when the swap ends, including when
            // UpdateLayout throws.
            using (var progress = _progressSequenceFactory())
            {
                progress.PublishStart(Evvovik.Sidexis.Common.Resources.Properties.Resources.Progress_PreparingDisplay);
                // The frame list is refilled from the new layout before Layout is assigned, so
                // listeners to the Layout change already see the matching frames.
                var newLayout = _layoutHelper.UpdateLayout(Layout, imaging3DLayoutModus);
                MediaFramesInternal.Clear();
                MediaFramesInternal.AddRange(newLayout.MediaFrames);
                Layout = newLayout;
            }

            // Published after the progress sequence is closed, telling listeners that the set of
            // frames in this workspace changed.
            _eventAggregator
                .GetEvent<SelectedMediaFramesChangedEvent>().Publish(new FenterixValueEventArgs<IMediaWorkspaceModel>(this));
        }

        public override bool CanAdd(IEnumerable<IMediaSummaryContainer> mediaContainers)
        {
            // Only one volume can be shown, so anything already loaded, or missing volume data
            // support, rules out an add.
            if (Media.Any || !_featureInfo.SupportsVolumeData)
            {
                return false;
            }

            // Suitability is judged by a provider for the current modus, whose CanCreate is passed
            // as the test to the container check.
            var layoutProvider = _layoutHelper.CreateLayoutProvider(Modus);

            return mediaContainers.ContainsSingleSuitableVolumeContainer(layoutProvider.CanCreate);
        }

        public bool CanSetViewFocus(ViewFocusState info)
        {
            // True only when the axial slice frame shows the same media root as the saved state,
            // for example a state captured from this same volume.
            return Layout != null && Layout.AxialSliceVolume != null &&
                   Layout.AxialSliceVolume.MediaRoot == info.MediaBaseModel;
        }

        public void SetViewFocus(ViewFocusState info)
        {
            if (!CanSetViewFocus(info))
            {
                throw new FenterixInvalidOperationException("Cannot restore finding view state.");
            }

            // Do not apply Z-position if it's a different volume type...
            if (info.LogicalWorkspaceTypeName == LogicalTypeName)
            {
                Layout.AxialSliceVolume.SetPosition(info.FocusPointPosition);
            }
            else
            {
                Layout.AxialSliceVolume.SetPosition(info.DisplayFocus.Point);
            }

            // But apply zoom & pan, if its the same volume type.
            if (info.LogicalViewTypeName == Layout.AxialSliceVolume.GetMFType().PersistenceID)
            {
                Layout.AxialSliceVolume.Zoom = info.Zoom;
                Layout.AxialSliceVolume.SetDisplayFocus(info.DisplayFocus);
            }
        }

        public ViewFocusState GetViewFocus()
        {
            // View type, display focus and zoom come from the current frame, while the position
            // comes from the axial slice frame's focus point, matching what SetViewFocus applies
            // back to that frame.
            var currentFrame = CurrentMediaFrame;

            // no current => no state.
            if (currentFrame == null)
            {
                return null;
            }

            return new ViewFocusState(
                currentFrame.MediaRoot,
                currentFrame.GetMFType().PersistenceID,
                LogicalTypeName,
                Layout.AxialSliceVolume.FocusPoint.Position,
                currentFrame.DisplayFocus,
                currentFrame.Zoom);

        }

        public override IEnumerable<QueryObjection> CanRemoveQuery(IEnumerable<IMediaFrameModel> frames)
        {
            // Removing single frames is not supported: the query reports NotImplemented and Remove
            // throws.
            return QueryRejection.NotImplemented.AsEnumerable();
        }

        public override void Remove(IEnumerable<IMediaFrameModel> frames)
        {
            throw new FenterixNotSupportedException();
        }

        public IMediaWorkspaceModelInternal GetInstance()
        {
            // The new workspace copies only the logical type name and title, not media, layout or
            // modus; the cast expects the factory to produce this class.
            var result = (Imaging3DWorkspace)_workspaceFactory.Invoke();

            result.LogicalTypeName = LogicalTypeName;
            result.Title = Title;
            
            return result;
        }

        protected override WorkspaceRestorationResult RestoreFrames(
            IEnumerable<FrameRestorationResult> restoreInfos)
        {
            // Materialized once because the results are enumerated several times below.
            IList<FrameRestorationResult> list = restoreInfos as IList<FrameRestorationResult> ?? restoreInfos.ToList();
            // A single failed frame discards the whole restore: the empty frame list makes
            // RestoreWorkspace return without a layout, and the result reports failure with no
            // specific issue.
            if (list.Any(i => i.HasError))
            {
                _restoreInfo.MediaFrameModels = Enumerable.Empty<IMediaFrameModel>();
                return new WorkspaceRestorationResult(false, Enumerable.Empty<WorkspaceRestorationIssue>());
            }

            List<IMediaFrameModel> frames = list.Where(i => !i.HasError).Select(i => i.Frame).ToList();

            // Memory is checked before the deleted or hidden state, so a restore that fails both
            // reports only CannotAllocateMemory.
            if (!IsEnoughMemoryAvailableToOpenMedia(frames.Select(it => it.MediaRoot)))
            {
                return new WorkspaceRestorationResult(false,
                    WorkspaceRestorationIssue.CannotAllocateMemory.AsEnumerable());
            }

            // Deleted media always blocks the restore; hidden media blocks it unless the filter
            // shows deleted data.
            if (frames.Any(it => it.MediaRoot.IsDeleted || (it.MediaRoot.IsHidden && !MediaFilter.ShowDeletedData)))
            {
                return new WorkspaceRestorationResult(false,
                    WorkspaceRestorationIssue.MediaDeleted.AsEnumerable());
            }

            // Frames are stored only on success; RestoreWorkspace later turns them into a layout.
            _restoreInfo.MediaFrameModels = frames;
            return new WorkspaceRestorationResult(true, Enumerable.Empty<WorkspaceRestorationIssue>());
        }

        public override void Add(
            IEnumerable<IMediaSummaryContainer> media,
            out IEnumerable<IMediaFrameModel> frames)
        {
            // Materialized because the containers are used by CanAdd, the memory check, the model
            // lookup and the error messages.
            IList<IMediaSummaryContainer> containers = media as IList<IMediaSummaryContainer> ?? media.ToList();
            // User input stays locked with a progress display for the whole add, including the
            // layout build.
            using (_userInputController.LockWithProgress())
            {
                // Nobody is allowed to change the layout, while were adding data to it.
                lock (_addLock)
                {
                    // Checked again under the lock because another add may have filled the
                    // workspace since the caller asked, and CanAdd refuses once media is present.
                    if (!CanAdd(containers))
                    {
                        throw new FenterixInvalidDataException("The provided data cannot be added to the workspace (" +
                                                          LogicalTypeName + "): " + string.Join(", ", containers));
                    }

                    if (!IsEnoughMemoryAvailableToOpenMedia(containers))
                    {
                        throw new FenterixInsufficientMemoryException(
                            "Not enough memory available to add media to the workspace (" + LogicalTypeName + "): " +
                            string.Join(", ", containers));
                    }

                    // Each container is resolved to its media model by the Guid of its info.
                    List<IMediaBaseModel> models =
                        containers.Select(m => _mediaManager.GetMediaModel<IMediaBaseModel>(m.Info.Guid)).ToList();

                    // The volume is either the single chosen model itself or the parent volume of
                    // that model, and only this volume is locked.
                    var newVolumeModel = TryRetrieveVolume(models);
                    if (!TryLockMedia(newVolumeModel.AsEnumerable()))
                    {
                        throw new FenterixLockMediaException("Could not lock media models " +
                                                        string.Join(", ", containers));
                    }

                    using (var progress = _progressSequenceFactory())
                    {
                        progress.PublishStart(Evvovik.Sidexis.Common.Resources.Properties.Resources.Progress_PreparingDisplay);
                        // Unlike ChangeModus, the layout is built from the modus and the volume
                        // rather than from an existing layout, and the axial slice frame becomes
                        // current.
                        Layout = _layoutHelper.UpdateLayout(Modus, newVolumeModel);
                        MediaFramesInternal.Clear();                        
                        MediaFramesInternal.AddRange(Layout.MediaFrames);
                        CurrentMediaFrame = Layout.AxialSliceVolume;
                        // The out list is a copy, so later changes to the layout's frames do not
                        // change what the caller received.
                        frames = new List<IMediaFrameModel>(Layout.MediaFrames);
                    }

                    // Runs after the layout is in place and still under the add lock.
                    MediaCheck.CheckAcquisitionWasInterrupted(models);
                }
            }

            // Published only after both the add lock and the input lock are released.
            _eventAggregator
                .GetEvent<SelectedMediaFramesChangedEvent>().Publish(new FenterixValueEventArgs<IMediaWorkspaceModel>(this));
        }

        public override IEnumerable<ExportableImageViewInfo> ExportableImageViewInfo
        {
            get
            {
                // ToList snapshots the frames when the property is read, so the lazily projected
                // infos ignore frames changed afterwards.
                return MediaFrames.ToList().Select(
                    frame =>
                        new ExportableImageViewInfo(
                            frame.Guid,
                            frame.MediaRoot,
                            _mediaDescriptorNameResolver.ShortName(frame.MediaRoot.MediaDescriptor),
                            frame.GetMFType().ToTextResource(),
                            LogicalTypeName,
                            Title,
                            BuildExportableImageViewTitle(frame),
                            this));
            }
        }

        private string BuildExportableImageViewTitle(IMediaFrameModel frame)
        {
            // The title is the frame type's text, a space, then the media creation timestamp
            // formatted for the current UI culture.
            return frame.GetMFType().ToTextResource() + " " +
                   frame.MediaRoot.CreationTimeStamp.ToString(CultureInfo.CurrentUICulture);
        }
        
        protected override void InteractionContextChanged(IInteraction oldInteraction, IInteraction newInteraction)
        {
            // The finished handler moves from the old interaction to the new one, so only the
            // active interaction calls back here.
            oldInteraction.InvokeOnInstanceIfNotNull(i => i.InteractionFinished -= InteractionFinished);
            newInteraction.InvokeOnInstanceIfNotNull(i => i.InteractionFinished += InteractionFinished);

            // Every current frame receives the new interaction; frames added later are not updated
            // here.
            MediaFrames.ForEach(frame => frame.SetInteraction(newInteraction));
        }

        private void InteractionFinished(IInteraction obj)
        {
            // A finished freehand drawing is replaced by a new drawing instance so drawing can
            // continue; any other finished interaction falls back to no specific interaction.
            if (obj is FreeLineDrawingInteraction)
            {
                // this is ugly and owsbusinessmediamanagement is buggy due to the sharable reference in MediaFrameModel and Workspace.
                // this must be done so that the old FreeHandAnnotationModel is disposed.
                SetInteraction(new FreeLineDrawingInteraction());
            }
            else
            {
                SetInteraction(new NoSpecificInteraction());
            }
        }

        private void RestoreWorkspace()
        {
            // No stored frames means a failed or empty restore, and the workspace stays without a
            // layout.
            if (!_restoreInfo.MediaFrameModels.Any())
            {
                return;
            }

            // If the media cannot be locked the restore stops silently, leaving Layout null.
            if (!TryLockMedia(_restoreInfo.MediaFrameModels.Select(it => it.MediaRoot)))
            {
                return;
            }

            // The provider for the stored modus rebuilds the layout from the restored frames, and
            // those same frame objects fill the frame list; CurrentMediaFrame is not set here.
            var layoutProvider = _layoutHelper.CreateLayoutProvider(_restoreInfo.Modus);
            layoutProvider.Restore(_restoreInfo.MediaFrameModels);
            MediaFramesInternal.Clear();
            MediaFramesInternal.AddRange(_restoreInfo.MediaFrameModels);
            Layout = layoutProvider.Layout;
        }

        public override IEnumerable<MemCostToken> CalcAddMemCost(IEnumerable<IMediaSummaryContainer> media)
        {
            var mediaContainers = media as IList<IMediaSummaryContainer> ?? media.ToList();

            // Media that cannot be added costs nothing, so an empty sequence is returned.
            if (!CanAdd(mediaContainers))
            {
                return Enumerable.Empty<MemCostToken>();
            }

            var volume = TryRetrieveVolume(mediaContainers.Select(m => _mediaManager.GetMediaModel<IMediaBaseModel>(m.Info.Guid)).ToList());

            // The cost is always computed with an MPR provider, whatever the current modus is.
            return
                _layoutHelper.CreateLayoutProvider(Imaging3DLayoutModus.Mpr).CalcCreateMemCost(volume);
        }

        public override void Show()
        {
            // The view and its context help are created once, while view registration and common
            // commands are redone on each Show.
            if (_view == null)
            {
                _view =
                    _layoutManager
                        .CreateLayoutableView
                        <IImaging3DWorkspaceView, IImaging3DWorkspaceViewModel, IImaging3DWorkspace>(
                            ContextCategory.Examination3D, this);

                _view.RegisterContextHelp(Help.HelpFilename, Resources.HelpTitle, "");
            }

            _layoutManager.RegisterView(_view);
            RegisterCommonCommands(_view);
        }

        public override void OnClosing()
        {
            // The base class closes first, then the view is unregistered and its view model
            // disposed.
            base.OnClosing();

            if (_view != null)
            {
                _layoutManager.TryUnregisterView(_view);
                UnregisterCommonCommands(_view);
                ((IImaging3DWorkspaceView)_view.View).ViewModel.Dispose();
            }

            // Frames and the current frame are cleared before the helper and layout are disposed;
            // with Layout null, Modus reverts to DEFAULT_MODUS.
            MediaFramesInternal.Clear();
            CurrentMediaFrame = null;
            _layoutHelper.Dispose();
            Layout?.Dispose();
            Layout = null;
        }

        /// <summary>
        /// Workaround, magic number...
        /// The new model container workspace & mediabase model doesnt work with multiple media... 
        /// </summary>
        private static IVolumeModel TryRetrieveVolume(IEnumerable<IMediaBaseModel> media)
        {
            // Exactly one model is required; it is returned if it is a volume, else its parent
            // node if that is a volume, else null. For example, a single slice whose parent is a
            // volume yields the parent, and two models yield null.
            var mediaModels = media as IList<IMediaBaseModel> ?? media.ToList();

            if (mediaModels.Count != 1)
            {
                return null;
            }

            var volumeModelWasClicked = TryRetrieveVolumeDirectly(mediaModels);
            if (volumeModelWasClicked != null)
            {
                return volumeModelWasClicked;
            }

            return mediaModels[0].ParentNode as IVolumeModel;
        }

        public static IVolumeModel TryRetrieveVolumeDirectly(IEnumerable<IMediaBaseModel> media)
        {
            // Returns null unless there is exactly one model, and then only if that model is
            // itself a volume.
            var mediaModels = media as IList<IMediaBaseModel> ?? media.ToList();
            if (mediaModels.Count != 1)
            {
                return null;
            }

            return mediaModels[0] as IVolumeModel;
        }

        public static IVolumeModel TryRetrieveVolumeDirectly(IMediaManager mediaManager,
            IEnumerable<IMediaSummaryContainer> media)
        {
            // Same single-entry rule for containers, but the volume is looked up through the media
            // manager by the container's Guid.
            var mediaModels = media as IList<IMediaSummaryContainer> ?? media.ToList();

            if (mediaModels.Count != 1)
            {
                return null;
            }

            return mediaManager.GetMediaModel<IVolumeModel>(mediaModels[0].Info.Guid);
        }

        private void UpdateAnnotationsVisibility()
        {
            // Only these five annotation kinds follow IsAnnotationHidden; all other annotations
            // keep their own visibility.
            MediaFrames.SelectMany(
                i =>
                    (i.Annotations.Where(
                        x =>
                            x is FocusPointAnnotationModel || x is PanoramaCurveAnnotationModel ||
                            x is RectangleAnnotationModel || x is FreeHandAnnotationModel ||
                            x is ScaleAnnotationModel)))
                .ForEach(i => i.IsHidden = IsAnnotationHidden);
        }

        public void MaximizeFrame(IMediaFrameModel frame)
        {
            // The frame is stored as given, with no check that it belongs to MediaFrames.
            MaximizedFrame = frame;
        }

        public void DemaximizeFrame()
        {
            MaximizedFrame = null;
        }

        public IMediaFrameModel MaximizedFrame
        {
            get { return _maximizedFrame; }
            private set { CompareSetRaiseProperty(ref _maximizedFrame, value, () => MaximizedFrame); }
        }

        private IMediaFrameModel _maximizedFrame;

        public Vector3D? TryGetRotationVector()
        {
            // The rotation comes from the first 3D volume frame as a vector of its U, V and Z
            // components, or null when no such frame is shown.
            var volumeVisualization = MediaFrames.OfType<IMediaFrameVol3DModel>().FirstOrDefault();
            if (volumeVisualization != null)
            {
                return new Vector3D(
                    volumeVisualization.Rotation.U,
                    volumeVisualization.Rotation.V,
                    volumeVisualization.Rotation.Z);
            }

            return null;
        }
    }
}
