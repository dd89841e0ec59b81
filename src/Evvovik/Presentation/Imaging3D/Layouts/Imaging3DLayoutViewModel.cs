/*
 * Wraps an Imaging3D layout model for display, reading its minimum size and holding the view
 * models of its current, axial-slice and perspective frames, which a creator sets from outside.
 * Derived layouts supply their frame list through CollectMediaFrames, which is read only once, on
 * first access to MediaFrames. Maximize requests go out as events. SynchronizeRectangleAnnotations
 * keeps rectangle annotations in step with the effective slice of each given projection, using the
 * listener passed in at construction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VelnoLin.Business.MediaManagement.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Business.Imaging3D.Contracts;
using Evvovik.Presentation.Imaging3D.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

namespace Evvovik.Presentation.Imaging3D.Layouts
{
    internal abstract class Imaging3DLayoutViewModel<TImaging3DLayout> : ViewModelBase<TImaging3DLayout>, IImaging3DLayoutViewModel where TImaging3DLayout : class, IImaging3DLayout
    {
        /// <summary>
        /// Receives the EffectiveSlice callbacks registered in SynchronizeRectangleAnnotations.
        /// </summary>
        private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;
        private IMediaFrameViewModel _currentMediaFrame;
        private IMediaFrameViewModelVolSliceProjection _axialSliceViewModel;
        private IMediaFrameViewModel _perspective3DViewModel;
        private ObservableCollection<IMediaFrameViewModel> _mediaFrames;

        /// <summary>
        /// Called at most once per instance, by the MediaFrames getter, so its result must be
        /// complete at that moment.
        /// </summary>
        protected abstract IEnumerable<IMediaFrameViewModel> CollectMediaFrames();

        protected Imaging3DLayoutViewModel(TImaging3DLayout imaging3DLayout, INotifyPropertyChangedListener notifyPropertyChangedListener)
        {
            _notifyPropertyChangedListener = notifyPropertyChangedListener;
            Model = imaging3DLayout;
        }

        /// <summary>
        /// Starts with an empty handler, so raising the event works even when nobody has
        /// subscribed.
        /// </summary>
        public event EventHandler MaximizeViewRequested = delegate { };

        public event EventHandler MaximizeViewResetRequested = delegate { };

        public double MinWidth
        {
            get { return Model.MinWidth; }
        }

        public double MinHeight
        {
            get { return Model.MinHeight; }
        }

        public IMediaFrameViewModel CurrentMediaFrame
        {
            get
            {
                return _currentMediaFrame;
            }
            set
            {
                CompareSetRaiseProperty(ref _currentMediaFrame, value, () => CurrentMediaFrame);
            }
        }

        public IEnumerable<IMediaFrameViewModel> MediaFrames
        {
            // The collection is built on first read and then cached. Later changes in what
            // CollectMediaFrames would return are not picked up.
            get { return _mediaFrames ?? (_mediaFrames = new ObservableCollection<IMediaFrameViewModel>(CollectMediaFrames())); }
        }

        public IMediaFrameViewModelVolSliceProjection AxialSliceVolume
        {
            get
            {
                return _axialSliceViewModel;
            }

            set
            {
                CompareSetRaiseProperty(ref _axialSliceViewModel, value, () => AxialSliceVolume);
            }
        }

        public IMediaFrameViewModel Perspective3DVolume
        {
            get
            {
                return _perspective3DViewModel;
            }

            set
            {
                CompareSetRaiseProperty(ref _perspective3DViewModel, value, () => Perspective3DVolume);
            }
        }

        public void RequestMaximizeView()
        {
            MaximizeViewRequested(this, EventArgs.Empty);
        }

        public void RequestResetMaximizeView()
        {
            MaximizeViewResetRequested(this, EventArgs.Empty);
        }

        /// <summary>
        /// For each projection it registers a callback on EffectiveSlice and then syncs once at
        /// once, so the annotation is correct before any change arrives. An empty array does
        /// nothing.
        /// </summary>
        protected void SynchronizeRectangleAnnotations(IAnnotationHost annotationHost, params IMediaFrameVolSliceProjection[] mediaFrameVolSliceProjections)
        {
           mediaFrameVolSliceProjections.ForEach(i =>
           {
               _notifyPropertyChangedListener.Attach(i, () => i.EffectiveSlice, () =>
               {
                   SynchronizeRectangleAnnotation(annotationHost, i);
               });

               SynchronizeRectangleAnnotation(annotationHost, i);
          });
        }
        

        /// <summary>
        /// Only the first RectangleAnnotationModel whose MediaFrameSliceGuid matches the
        /// projection's Guid gets the slice rectangle. If none matches, nothing is changed.
        /// </summary>
        private void SynchronizeRectangleAnnotation(IAnnotationHost annotationHost, IMediaFrameVolSliceProjection mediaFrameVolSliceProjection)
        {
            var annotation = annotationHost.Annotations.OfType<RectangleAnnotationModel>()
                    .FirstOrDefault(i => i.MediaFrameSliceGuid == mediaFrameVolSliceProjection.Guid);

            if (annotation != null)
            {
                annotation.Rectangle = mediaFrameVolSliceProjection.EffectiveSlice;
            }
        }

        /// <summary>
        /// No-op hook for derived layouts that have teardown to do.
        /// </summary>
        public virtual void Uninitialize()
        {
        }
    }
}
