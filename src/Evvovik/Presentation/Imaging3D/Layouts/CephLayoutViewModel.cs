/*
 * Holds the frames of a ceph layout: a ceph view, a slice view, and the perspective and axial
 * views from the base class. InitializeSynchronization links the axial and slice frame models, so
 * brightness, contrast, gamma and focus point stay equal between them. It also ties rectangle
 * annotations across the perspective, axial and slice models. The ceph frame is listed by
 * CollectMediaFrames but is not synchronized. SliceVolume and the base frames must be set before
 * InitializeSynchronization is called.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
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
    internal class CephLayoutViewModel : Imaging3DLayoutViewModel<ICephLayout>, ICephLayoutViewModel
    {
        private readonly ILoggerService _loggerService;
        private IMediaFrameViewModel _sliceVolume;
        private IMediaFrameViewModel _cephVolume;
        /// <summary>
        /// Created only in InitializeSynchronization, and stays null until that call.
        /// </summary>
        private PropertySynchronizer<IMediaFrameModel> _propertySynChronizer;

        public CephLayoutViewModel(ICephLayout imaging3DLayout, ILoggerService loggerService, INotifyPropertyChangedListener notifyPropertyChangedListener)
            : base(imaging3DLayout, notifyPropertyChangedListener)
        {
            _loggerService = loggerService;
        }

        /// <summary>
        /// Each setter goes through CompareSetRaiseProperty, with a lambda naming the property for
        /// the change notification.
        /// </summary>
        public IMediaFrameViewModel SliceVolume
        {
            get { return _sliceVolume; }
            set
            {
                CompareSetRaiseProperty(ref _sliceVolume, value, () => SliceVolume);
            }
        }

        public IMediaFrameViewModel CephVolume
        {
            get { return _cephVolume; }
            set
            {
                CompareSetRaiseProperty(ref _cephVolume, value, () => CephVolume);
            }
        }

        /// <summary>
        /// Dereferences AxialSliceVolume, SliceVolume and Perspective3DVolume. If any of them is
        /// unset when this runs, a NullReferenceException is thrown.
        /// </summary>
        internal void InitializeSynchronization()
        {
            _propertySynChronizer = new PropertySynchronizer<IMediaFrameModel>(_loggerService);

            _propertySynChronizer.AddSyncProperty<double>(m => m.Brightness);
            _propertySynChronizer.AddSyncProperty<double>(m => m.Contrast);
            _propertySynChronizer.AddSyncProperty<double>(m => m.Gamma);
            _propertySynChronizer.AddSyncProperty<IFenterixFocusPoint>(m => m.FocusPoint);

            // Only these two models take part, so a gamma change on the axial model reaches the
            // slice model but never the ceph model.
            _propertySynChronizer.Add(AxialSliceVolume.Model);
            _propertySynChronizer.Add(SliceVolume.Model);

            // The explicit casts throw InvalidCastException if either slice model does not
            // implement IMediaFrameVolSliceProjection.
            SynchronizeRectangleAnnotations(Perspective3DVolume.Model,
                (IMediaFrameVolSliceProjection)AxialSliceVolume.Model,
                (IMediaFrameVolSliceProjection)SliceVolume.Model);
        }

        /// <summary>
        /// Builds a new list on each call, with the ceph frame first and all four frames in a fixed
        /// order.
        /// </summary>
        protected override IEnumerable<IMediaFrameViewModel> CollectMediaFrames()
        {
            return new List<IMediaFrameViewModel>
                       {
                           CephVolume,
                           Perspective3DVolume,
                           AxialSliceVolume,
                           SliceVolume,
                       };
        }
    }
}
