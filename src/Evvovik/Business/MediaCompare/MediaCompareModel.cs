using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.Exceptions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.MediaBase.Memory;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Memory;
using Evvovik.Business.MediaCompare.Contracts;
using Evvovik.MediaCompare.Resources.Properties;
using Evvovik.Presentation.MediaCompare.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Tools;
using Evvovik.Sidexis.Business.Common.Viewsets;

namespace Evvovik.Business.MediaCompare
{
    /// <summary>
    /// The compare desk: a few media of one kind side by side, either raster images or volumes (at most as many as the
    /// <see cref="MediaCompareConfiguration"/> allows). While the focus is synchronized, zooming, panning and moving the
    /// focus of one frame moves the others alike, relative to where each stood when the synchronization began.
    /// </summary>
    public class MediaCompareModel : DynamicMediaWorkspaceBase, IMediaCompareModel
    {
        private readonly Func<MediaCompareModel> _factory;
        private readonly ILayoutManager _layoutManager;
        private readonly MediaCompareConfiguration _configuration;
        private readonly ThreadedPropertySynchronizer<IMediaFrameModel> _synchronizer;
        private readonly Dictionary<IMediaFrameModel, FocusPointRoiPosOnSyncStart> _syncStart = new Dictionary<IMediaFrameModel, FocusPointRoiPosOnSyncStart>();
        private bool _isFocusSynchronized;
        private LayoutableView _view;

        public MediaCompareModel(
            SidexisMediaWorkspaceBaseDIArgs diArgs,
            Func<MediaCompareModel> factory,
            ILayoutManager layoutManager,
            IFenterixCategorizedConfiguration configuration,
            ILoggerService loggerService,
            IMediaFrameVolProjectionMapper mediaFrameVolProjectionMapper,
            IMediaManager mediaManager,
            ViewsetScanModelFinder viewsetScanModelFinder)
            : base(diArgs, mediaFrameVolProjectionMapper, mediaManager, viewsetScanModelFinder, "CompareDesk", "Evvovik", Resources.FriendlyTypeName)
        {
            _factory = factory;
            _layoutManager = layoutManager;
            _configuration = configuration.LoadStationSpecificConfigurationFor<MediaCompareConfiguration>();

            _synchronizer = new ThreadedPropertySynchronizer<IMediaFrameModel>(new PropertySynchronizer<IMediaFrameModel>(loggerService));
            _synchronizer.AddSyncProperty(frame => frame.Zoom, PropertySynchronizer<IMediaFrameModel>.DefaultMappingFunction);
            _synchronizer.AddSyncProperty(frame => frame.Panning, (src, dst, oldSrc, newSrc, oldDst) => oldDst + (newSrc - oldSrc));
            _synchronizer.AddSyncProperty(frame => frame.FocusPoint, MapFocusPoint);

            VisibleElementsChanged = () =>
            {
                if (IsFocusSynchronized)
                    ResetFrameRegistration();
            };
        }

        #region IMediaCompareModel

        public bool IsFocusSynchronized
        {
            get { return _isFocusSynchronized; }
            private set { CompareSetRaiseProperty(ref _isFocusSynchronized, value, () => IsFocusSynchronized); }
        }

        public Action VisibleElementsChanged { get; }

        /// <summary>
        /// The number of frames that the view shows; a change tells <see cref="VisibleElementsChanged"/>.
        /// </summary>
        public int ElementsVisible
        {
            set { VisibleElementsChanged(); }
        }

        public void ToggleSynchronizeFocus()
        {
            lock (Lock)
            {
                if (IsFocusSynchronized)
                {
                    MediaFrames.ToList().ForEach(StopSynchronizing);
                    IsFocusSynchronized = false;
                }
                else
                {
                    MediaFrames.ToList().ForEach(StartSynchronizing);
                    IsFocusSynchronized = true;
                }
            }
        }

        /// <summary>
        /// Takes the frames' present focus positions as the new starting point of the synchronization.
        /// </summary>
        public void ResetFrameRegistration()
        {
            lock (Lock)
            {
                _syncStart.Keys.ToList().ForEach(CaptureSyncStart);
            }
        }

        public IMediaWorkspaceModelInternal GetInstance()
        {
            var workspace = _factory();
            workspace.LogicalTypeName = LogicalTypeName;
            workspace.LogicalCategoryName = LogicalCategoryName;
            return workspace;
        }

        #endregion

        #region Overrides of MediaWorkspaceBase

        public override bool CanAdd(IEnumerable<IMediaSummaryContainer> media)
        {
            var containers = media as IList<IMediaSummaryContainer> ?? media.ToList();
            if (containers.Count == 0 || !containers.All(container => MediaFrameFactory.CanCreateFrame(container)))
                return false;

            var categories = containers.Select(container => container is IVolumeContainer ? VisualizationCategory.Volume : VisualizationCategory.Raster).Distinct().ToList();
            var current = CurrentCategory;
            if (categories.Count != 1 || (current != VisualizationCategory.Undefined && current != categories[0]))
                return false;

            var maximum = categories[0] == VisualizationCategory.Volume ? _configuration.MaxVolumeItemsCount : _configuration.MaxNonVolumeItemsCount;
            return MediaFrames.Count() + containers.Count <= maximum;
        }

        public override void Add(IEnumerable<IMediaSummaryContainer> media, out IEnumerable<IMediaFrameModel> frames)
        {
            var containers = media as IList<IMediaSummaryContainer> ?? media.ToList();
            lock (Lock)
            {
                if (!CanAdd(containers))
                    throw new FenterixInvalidDataException($"The provided data cannot be added to the workspace ({LogicalTypeName}): {string.Join(", ", containers)}");

                if (!IsEnoughMemoryAvailableToOpenMedia(containers))
                    throw new FenterixInsufficientMemoryException($"Not enough memory available to add media to the workspace ({LogicalTypeName}): {string.Join(", ", containers)}");

                var models = containers.Select(container => MediaManager.GetMediaModel<IMediaBaseModel>(container.Info.Guid)).ToList();
                if (!TryLockMedia(models, false))
                    throw new FenterixLockMediaException($"Could not lock media models {string.Join(", ", models)}");

                var newFrames = models.Select(model => MediaFrameFactory.CreateFrame(model)).ToList();
                MediaFramesInternal.AddRange(newFrames);
                if (IsFocusSynchronized)
                    newFrames.ForEach(StartSynchronizing);

                CurrentMediaFrame = CurrentMediaFrame ?? newFrames.FirstOrDefault();
                MediaCheck.CheckAcquisitionWasInterrupted(models);
                frames = newFrames;
            }
        }

        public override IEnumerable<MemCostToken> CalcAddMemCost(IEnumerable<IMediaSummaryContainer> media)
        {
            var containers = media as IList<IMediaSummaryContainer> ?? media.ToList();
            if (!CanAdd(containers))
                return Enumerable.Empty<MemCostToken>();

            return containers
                .Select(container => MediaManager.GetMediaModel<IMediaBaseModel>(container.Info.Guid))
                .SelectMany(model => MediaFrameFactory.CalcMemCostCreateFrame(model));
        }

        public override void Remove(IEnumerable<IMediaFrameModel> frames)
        {
            if (frames == null)
                return;

            lock (Lock)
            {
                var toRemove = frames.Where(frame => MediaFrames.Contains(frame)).ToList();
                if (toRemove.Contains(CurrentMediaFrame))
                    CurrentMediaFrame = MediaFrames.FirstOrDefault(frame => !toRemove.Contains(frame));

                foreach (var frame in toRemove)
                {
                    StopSynchronizing(frame);
                    MediaFramesInternal.Remove(frame);
                    UnlockMedia(frame.MediaRoot);
                }
            }
        }

        public override void Show()
        {
            if (_view == null)
            {
                _view = _layoutManager.CreateLayoutableView<IMediaCompareView, IMediaCompareViewModel, IMediaCompareModel>(ContextCategory.All, this);
                _view.RegisterContextHelp(Help.HelpFilename, Resources.FriendlyTypeName, string.Empty);
            }

            _layoutManager.RegisterView(_view);
            RegisterCommonCommands(_view);
        }

        public override void OnClosing()
        {
            base.OnClosing();

            if (_view != null)
            {
                _layoutManager.TryUnregisterView(_view);
                UnregisterCommonCommands(_view);
                _view = null;
            }

            if (IsFocusSynchronized)
                ToggleSynchronizeFocus();
        }

        #endregion

        #region Overrides of DynamicMediaWorkspaceBase

        public override bool CanChangeMediaFrame(IMediaFrameModel frameToChange, MFType newMediaFrameType) =>
            CanChangeVolumeProjectionFrame(frameToChange, newMediaFrameType);

        protected override void ChangeMediaFrameOverride(IMediaFrameModel frameToChange, MFType newMediaFrameType)
        {
            if (DoChangeMediaFrame(frameToChange, newMediaFrameType) != null)
                UpdateMedia();
        }

        protected override void DoReplaceFrame(IMediaFrameModel oldFrame, IMediaFrameModel newFrame)
        {
            lock (Lock)
            {
                var synchronized = _syncStart.ContainsKey(oldFrame);
                StopSynchronizing(oldFrame);

                using (MediaFramesInternal.BeginBulkChange())
                {
                    var index = MediaFramesInternal.IndexOf(oldFrame);
                    MediaFramesInternal.Remove(oldFrame);
                    MediaFramesInternal.Insert(index, newFrame);
                }

                if (synchronized)
                    StartSynchronizing(newFrame);
            }
        }

        #endregion

        #region Synchronization

        private VisualizationCategory CurrentCategory
        {
            get
            {
                var first = MediaFrames.FirstOrDefault();
                if (first == null)
                    return VisualizationCategory.Undefined;
                return first.MediaRoot is IVolumeModel ? VisualizationCategory.Volume : VisualizationCategory.Raster;
            }
        }

        private void StartSynchronizing(IMediaFrameModel frame)
        {
            if (_syncStart.ContainsKey(frame))
                return;

            CaptureSyncStart(frame);
            _synchronizer.Add(frame);
        }

        private void StopSynchronizing(IMediaFrameModel frame)
        {
            if (!_syncStart.Remove(frame))
                return;

            _synchronizer.Remove(frame);
        }

        private void CaptureSyncStart(IMediaFrameModel frame)
        {
            _syncStart[frame] = new FocusPointRoiPosOnSyncStart { RoiPos = frame.FocusPoint?.RoiPosition ?? default };
        }

        /// <summary>
        /// Moves the focus of another frame in its region of interest by as much as the source frame's focus has moved
        /// since the synchronization began.
        /// </summary>
        private IFenterixFocusPoint MapFocusPoint(IMediaFrameModel src, IMediaFrameModel dst, IFenterixFocusPoint oldSrcValue, IFenterixFocusPoint newSrcValue, IFenterixFocusPoint oldDstValue)
        {
            FocusPointRoiPosOnSyncStart srcStart, dstStart;
            var dstFocus = oldDstValue as IBoxRoiFocusPoint;
            if (newSrcValue == null || dstFocus == null || !_syncStart.TryGetValue(src, out srcStart) || !_syncStart.TryGetValue(dst, out dstStart))
                return oldDstValue;

            return dstFocus.ChangeRoiPosition(dstStart.RoiPos + (newSrcValue.RoiPosition - srcStart.RoiPos));
        }

        #endregion
    }
}
