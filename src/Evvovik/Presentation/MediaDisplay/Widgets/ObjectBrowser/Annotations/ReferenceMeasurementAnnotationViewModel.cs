using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using System;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Annotations
{
    /// <summary>
    /// Annotation row for a reference measurement (the length that calibrates its frame): the length with two decimals and the unit of its frame.
    /// </summary>
    public class ReferenceMeasurementAnnotationViewModel : LengthMeasurementAnnotationViewModel
    {
        internal ReferenceMeasurementAnnotationViewModel(IReferenceMeasurementModel annotation, Action removeAnnotation, Action annotationSelected)
            : base(annotation, "IconMeasurementReference.png", removeAnnotation, annotationSelected)
        {
        }
    }
}
