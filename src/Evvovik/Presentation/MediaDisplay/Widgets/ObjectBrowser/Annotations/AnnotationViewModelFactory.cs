/*
 * Maps the annotations of a media frame to matching view models using a fixed list of
 * registrations, one per supported annotation interface. Each created view model gets a removal
 * callback that removes the annotation from the frame. It also gets a selection callback that
 * clears IsSelected on every other annotation of the frame, so selecting one from the browser
 * leaves only it selected. Callers check CanCreateViewModelFor before calling
 * ToAnnotationViewModel, which throws for unsupported models.
 */
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Annotations
{
    public class AnnotationViewModelFactory
    {
        private readonly IMediaFrameModel _mediaFrameModel;

        private readonly IEnumerable<AnnotationViewModelRegistration> _viewModelRegistrations;

        public AnnotationViewModelFactory(IMediaFrameModel mediaFrameModel)
        {
            _mediaFrameModel = mediaFrameModel;
            // Other annotations are found by reference comparison, and the frame's annotation list
            // is read when the callback runs, not when the factory is built.
            Action<IAnnotationModel> deselectAllAnnotationsExcept = (IAnnotationModel a) =>
            {
                _mediaFrameModel.Annotations
                    .Where(it => it != a)
                    .ForEach(it => it.IsSelected = false);
            };
            // ToAnnotationViewModel takes the first registration that accepts a model, so the
            // order of this list decides the result when more than one accepts.
            _viewModelRegistrations = new List<AnnotationViewModelRegistration>
            {
                new AnnotationViewModelRegistration(typeof(ILengthMeasurementModel), a => new LengthMeasurementAnnotationViewModel(a as ILengthMeasurementModel,
                    () => _mediaFrameModel.RemoveAnnotation(a as ILengthMeasurementModel), () => deselectAllAnnotationsExcept(a))),
                new AnnotationViewModelRegistration(typeof(IAngleMeasurementModel), a => new AngleMeasurementAnnotationViewModel(a as IAngleMeasurementModel,
                    () => _mediaFrameModel.RemoveAnnotation(a as IAngleMeasurementModel), () => deselectAllAnnotationsExcept(a))),
                new AnnotationViewModelRegistration(typeof(IReferenceMeasurementModel), a => new ReferenceMeasurementAnnotationViewModel(a as IReferenceMeasurementModel,
                    () => _mediaFrameModel.RemoveAnnotation(a as IReferenceMeasurementModel), () => deselectAllAnnotationsExcept(a))),
                new AnnotationViewModelRegistration(typeof(IFreeLineDrawingAnnotationModel), a => new FreeLineDrawingAnnotationViewModel(a as IFreeLineDrawingAnnotationModel,
                    () => _mediaFrameModel.RemoveAnnotation(a as IFreeLineDrawingAnnotationModel), () => deselectAllAnnotationsExcept(a)))
            };
        }

        internal bool CanCreateViewModelFor(IAnnotationModel annotation)
        {
            return _viewModelRegistrations.Any(it => it.CanCreateViewModelFor(annotation));
        }

        internal AnnotationViewModel ToAnnotationViewModel(IAnnotationModel annotationModel)
        {
            // Unsupported models raise a general Exception instead of yielding null.
            if (!CanCreateViewModelFor(annotationModel))
                throw new Exception("Cannot map annotation model to view model.");
            
            return _viewModelRegistrations.First(it => it.CanCreateViewModelFor(annotationModel)).Create(annotationModel);
        }
    }
}
