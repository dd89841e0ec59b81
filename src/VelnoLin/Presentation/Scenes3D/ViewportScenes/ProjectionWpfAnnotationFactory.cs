/*
 * Builds WPF elements that display annotation models for a volume slice projection, either on
 * screen or for offscreen rendering. The constructor fills two registration lists, each pairing an
 * annotation model interface with a lambda that wraps a new view and view model around the model;
 * every lambda captures the slice frame and the listener factory. Create and CreateForOffscreen
 * first check the matching list, throw when no registration accepts the model, and otherwise build
 * through the first registration that does.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Scenes3D.Annotations;
using VelnoLin.Presentation.Scenes3D.Contracts.Annotation;
using VelnoLin.Presentation.Scenes3D.Contracts.IViewportScenes;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

namespace VelnoLin.Presentation.Scenes3D.ViewportScenes
{
    public class ProjectionWpfAnnotationFactory : IAnnotationWpfFactory
    {
        private readonly IMediaFrameViewBase _view;
        private readonly IEnumerable<AnnotationWpfRegistration> _adapterRegistrations;
        private readonly IEnumerable<AnnotationWpfRegistration> _offscreenAdapterRegistrations;
        private readonly INotifyPropertyChangedListenerFactory _notifyPropertyChangedListenerFactory;

        public ProjectionWpfAnnotationFactory(IMediaFrameVolSliceProjection sliceMediaFrame, IMediaFrameViewBase view, INotifyPropertyChangedListenerFactory notifyPropertyChangedListenerFactory)
        {
            _notifyPropertyChangedListenerFactory = notifyPropertyChangedListenerFactory;
            _view = view;
            
            // On-screen scale view models get null where the offscreen ones get the rendering
            // data. Each lambda call asks the factory for a fresh listener, so no listener is
            // shared between created elements.
            _adapterRegistrations = new List<AnnotationWpfRegistration>
            {
                AnnotationWpfRegistration.Create<IScaleAnnotationModel>(a => new ScaleAnnotationView{DataContext = new ScaleAnnotationViewModel(sliceMediaFrame, _notifyPropertyChangedListenerFactory.Create(), null){Model = a}}),
                AnnotationWpfRegistration.Create<IOrientationIndicator3DAnnotationModel>(a => new OrientationIndicator{HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top, DataContext = new OrientationIndicatorSliceViewModel(sliceMediaFrame, _notifyPropertyChangedListenerFactory.Create()){Model = a}})
            };
            // The orientation indicator lambda ignores the offscreen data argument y, so it builds
            // the same element as its on-screen counterpart.
            _offscreenAdapterRegistrations = new List<AnnotationWpfRegistration>
            {
                AnnotationWpfRegistration.CreateForOffscreenRendering<IScaleAnnotationModel>((x, y) => new ScaleAnnotationView{DataContext = new ScaleAnnotationViewModel(sliceMediaFrame, _notifyPropertyChangedListenerFactory.Create(), y){Model = x}}),
                AnnotationWpfRegistration.CreateForOffscreenRendering<IOrientationIndicator3DAnnotationModel>((x, y) => new OrientationIndicator{HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top, DataContext = new OrientationIndicatorSliceViewModel(sliceMediaFrame, _notifyPropertyChangedListenerFactory.Create()){Model = x}})
            };
        }

        public bool CanCreateAdapterFor(IAnnotationModel annotationModel)
        {
            // True when at least one on-screen registration accepts the model; Create relies on
            // this as its guard.
            return _adapterRegistrations.Any(annotationWpfRegistration => annotationWpfRegistration.CanCreateAdapterFor(annotationModel));
        }

        public bool CanCreateOffscreenAdapterFor(IAnnotationModel annotationModel)
        {
            return _offscreenAdapterRegistrations.Any(annotationWpfRegistration => annotationWpfRegistration.CanCreateAdapterFor(annotationModel));
        }

        public UIElement Create(IAnnotationModel annotationModel)
        {
            // Checking first means an unsupported model raises this exception with its own message
            // instead of the exception First throws on no match.
            if (!CanCreateAdapterFor(annotationModel)) throw new System.Exception("Cannot map annotation model to adapter.");
            
            // Registrations are tried in list order, so if more than one accepts the model, the
            // earlier one wins.
            return _adapterRegistrations.First(annotationWpfRegistration => annotationWpfRegistration.CanCreateAdapterFor(annotationModel)).Create(annotationModel);
        }

        public UIElement CreateForOffscreen(IAnnotationModel annotationModel, IOffscreenRenderingData offscreenRenderingData)
        {
            if (!CanCreateOffscreenAdapterFor(annotationModel)) throw new System.Exception("Cannot map annotation model to adapter.");
            
            // The offscreen data is handed to the registration's lambda, where only the scale view
            // model uses it.
            return _offscreenAdapterRegistrations.First(annotationWpfRegistration => annotationWpfRegistration.CanCreateAdapterFor(annotationModel)).CreateForOffscreenRendering(annotationModel, offscreenRenderingData);
        }
    }
}
