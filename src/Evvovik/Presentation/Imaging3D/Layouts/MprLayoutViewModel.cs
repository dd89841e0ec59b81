/*
 * Holds the frames of a multi-planar layout: coronal and sagittal slice views given to the
 * constructor, plus the axial and perspective views from the base class. InitializeSynchronization
 * links the axial, coronal and sagittal models for brightness, contrast, gamma and focus point. It
 * also ties rectangle annotations across the perspective model and those three slice models.
 * CollectMediaFrames lists the four frames, with the axial frame first.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

using Evvovik.Business.Imaging3D.Contracts;
using Evvovik.Presentation.Imaging3D.Contracts;
using Evvovik.Sidexis.Business.Common.Tools;

namespace Evvovik.Presentation.Imaging3D.Layouts
{
    internal class MprLayoutViewModel : Imaging3DLayoutViewModel<IMprLayout>, IMprLayoutViewModel
    {
        private readonly ILoggerService _loggerService;
        private PropertySynchronizer<IMediaFrameModel> _propertySynchronizer;

        /// <summary>
        /// Unlike the ceph layouts, this constructor takes the listener before the logger, and both
        /// slice view models are injected here, not assigned later.
        /// </summary>
        public MprLayoutViewModel(IMprLayout imaging3DLayout, INotifyPropertyChangedListener notifyPropertyChangedListener, ILoggerService loggerService, IMediaFrameViewModelVolSliceProjection coronalSliceViewModel, IMediaFrameViewModelVolSliceProjection sagittalSliceViewModel) : base(imaging3DLayout, notifyPropertyChangedListener)
        {
            CoronalSliceVolume = coronalSliceViewModel;
            SagittalSliceVolume = sagittalSliceViewModel;

            _loggerService = loggerService;
        }

        /// <summary>
        /// Both slice properties are set only by the constructor, so they are ready before
        /// InitializeSynchronization runs.
        /// </summary>
        public IMediaFrameViewModelVolSliceProjection CoronalSliceVolume { get; private set; }
        public IMediaFrameViewModelVolSliceProjection SagittalSliceVolume { get; private set; }

        /// <summary>
        /// Needs AxialSliceVolume and Perspective3DVolume from the base class to be set first. Each
        /// slice model must implement IMediaFrameVolSliceProjection, or the casts below throw.
        /// </summary>
        internal void InitializeSynchronization()
        {
            _propertySynchronizer = new PropertySynchronizer<IMediaFrameModel>(_loggerService);

            _propertySynchronizer.AddSyncProperty<double>(m => m.Brightness);
            _propertySynchronizer.AddSyncProperty<double>(m => m.Contrast);
            _propertySynchronizer.AddSyncProperty<double>(m => m.Gamma);
            _propertySynchronizer.AddSyncProperty<IFenterixFocusPoint>(m => m.FocusPoint);

            _propertySynchronizer.Add(AxialSliceVolume.Model);
            _propertySynchronizer.Add(CoronalSliceVolume.Model);
            _propertySynchronizer.Add(SagittalSliceVolume.Model);

            SynchronizeRectangleAnnotations(Perspective3DVolume.Model,
                (IMediaFrameVolSliceProjection)AxialSliceVolume.Model,
                (IMediaFrameVolSliceProjection)CoronalSliceVolume.Model,
                (IMediaFrameVolSliceProjection)SagittalSliceVolume.Model);
        }

        /// <summary>
        /// Returns a new list on each call, in the order axial, perspective, coronal, sagittal.
        /// </summary>
        protected override IEnumerable<IMediaFrameViewModel> CollectMediaFrames()
        {
            return new List<IMediaFrameViewModel>
                {
                    AxialSliceVolume,
                    Perspective3DVolume,
                    CoronalSliceVolume,
                    SagittalSliceVolume
                };
        }
    }
}
