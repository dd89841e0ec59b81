/*
 * Stands in as an annotation factory that supports no annotation type: both capability checks
 * answer false, the two WPF element builders throw, and only adapter creation succeeds, returning
 * an empty adapter.
 */
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Presentation.Scenes3D.Annotations;
using VelnoLin.Presentation.Scenes3D.Contracts.Annotation;
using VelnoLin.Presentation.Scenes3D.MeasurementViewModels;
using VelnoLin.Tools.Exceptions;

namespace VelnoLin.Presentation.Scenes3D.ViewportScenes
{
    public class EmptyAnnotationFactory : IAnnotationAdapterFactory, IAnnotationWpfFactory
    {
        /// <summary>
        /// The argument is never read, so every model, null included, gets false.
        /// </summary>
        public bool CanCreateAdapterFor(IAnnotationModel annotationModel) =>
            false;

        public bool CanCreateOffscreenAdapterFor(IAnnotationModel annotationModel) =>
            false;

        /// <summary>
        /// Implementing this explicitly lets it coexist with the public Create below, which has the
        /// same parameter but returns an adapter; this throwing version is reached only through an
        /// IAnnotationWpfFactory reference.
        /// </summary>
        UIElement IAnnotationWpfFactory.Create(IAnnotationModel annotationModel)
        {
            throw new FenterixNotSupportedException("Create method is not supported");
        }

        public UIElement CreateForOffscreen(IAnnotationModel annotationModel, IOffscreenRenderingData offscreenRenderingData)
        {
            throw new FenterixNotSupportedException("Create For Off-screen method is not supported");
        }

        /// <summary>
        /// Unlike the WPF Create methods, this one does not throw; it returns an empty adapter.
        /// </summary>
        public IAnnotationAdapter<IAnnotationModel> Create(IAnnotationModel annotationModel)
        {
            return new EmptyAnnotationAdapter();
        }
    }
}
