/*
 * Pairs an annotation model type with a factory that builds a WPF UIElement for models of that
 * type, either for normal display or for offscreen rendering with extra rendering data. The
 * generic static creators wrap a typed factory in a lambda that casts the incoming
 * IAnnotationModel to the registered type. Both build methods first call CanCreateAdapterFor,
 * which checks the runtime type and then an optional predicate. Each instance sets only one of the
 * two factories, so callers must use the build method that matches how the registration was made.
 */
using System;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Presentation.Scenes3D.Contracts.Annotation;

namespace VelnoLin.Presentation.Scenes3D.Annotations
{
    
    public class AnnotationWpfRegistration
    {
        /// <summary>
        /// Optional extra filter applied after the type check; when it is null, any model of the
        /// registered type is accepted.
        /// </summary>
        private readonly Func<IAnnotationModel, bool> _canCreateAdapter;
        private readonly Type _annotationModelType;
        private readonly Func<IAnnotationModel, UIElement> _uiFactory;
        private readonly Func<IAnnotationModel, IOffscreenRenderingData, UIElement> _offscreenUiFactory;        
        

        private AnnotationWpfRegistration(Type annotationModelType, Func<IAnnotationModel, UIElement> uiFactory,
            Func<IAnnotationModel, bool> canCreateAdapter)
        {
            _annotationModelType = annotationModelType;
            _uiFactory = uiFactory;
            _canCreateAdapter = canCreateAdapter;
        }

        private AnnotationWpfRegistration(Type annotationModelType,
            Func<IAnnotationModel, IOffscreenRenderingData, UIElement> uiFactory,
            Func<IAnnotationModel, bool> canCreateAdapter)
        {
            _annotationModelType = annotationModelType;
            _offscreenUiFactory = uiFactory;
            _canCreateAdapter = canCreateAdapter;
        }

        public static AnnotationWpfRegistration CreateForOffscreenRendering<TAnnotation>(
            Func<TAnnotation, IOffscreenRenderingData, UIElement> factory,
            Func<IAnnotationModel, bool> canCreateAdapter = null)
            where TAnnotation : IAnnotationModel
        {
            // The cast inside the lambda holds because the build method checks the model against
            // typeof(TAnnotation) before calling the wrapped factory.
            return new AnnotationWpfRegistration(typeof(TAnnotation), (x, y) => factory((TAnnotation)x, y),
                canCreateAdapter);
        }

        public static AnnotationWpfRegistration Create<TAnnotation>(Func<TAnnotation, UIElement> factory,
            Func<IAnnotationModel, bool> canCreateAdapter = null) where TAnnotation : IAnnotationModel
            => new AnnotationWpfRegistration(typeof(TAnnotation), i => factory((TAnnotation)i), canCreateAdapter);

        public bool CanCreateAdapterFor(IAnnotationModel annotationModel)
        {
            // IsInstanceOfType also accepts subclasses and implementers, and returns false for a
            // null model, so null is rejected before the predicate runs.
            if (!_annotationModelType.IsInstanceOfType(annotationModel)) return false;

            return _canCreateAdapter?.Invoke(annotationModel) ?? true;
        }

        public UIElement Create(IAnnotationModel annotationModel)
        {
            if (!CanCreateAdapterFor(annotationModel))
            {
                throw new Exception("The given annotation model does not match the adapter type.");
            }

            return _uiFactory(annotationModel);
        }        

        public UIElement CreateForOffscreenRendering(IAnnotationModel annotationModel, IOffscreenRenderingData renderingData)
        {
            if (!CanCreateAdapterFor(annotationModel))
            {
                throw new Exception("The given annotation model does not match the adapter type.");
            }

            // This field is set only through CreateForOffscreenRendering<TAnnotation>; for a
            // registration built with Create it is null.
            return _offscreenUiFactory(annotationModel, renderingData);
        }
        
    }
}
