using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using System;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Annotations
{
    /// <summary>
    /// One annotation kind the object browser shows: the annotation model type, and how its row view model is made.
    /// </summary>
    internal class AnnotationViewModelRegistration
    {
        private readonly Type _annotationType;
        private readonly Func<IAnnotationModel, AnnotationViewModel> _create;

        public AnnotationViewModelRegistration(Type annotationType, Func<IAnnotationModel, AnnotationViewModel> create)
        {
            _annotationType = annotationType;
            _create = create;
        }

        /// <summary>
        /// Whether the annotation is of the registered type (or derives from it).
        /// </summary>
        public bool CanCreateViewModelFor(IAnnotationModel annotation)
        {
            return _annotationType.IsInstanceOfType(annotation);
        }

        public AnnotationViewModel Create(IAnnotationModel annotation)
        {
            return _create(annotation);
        }
    }
}
