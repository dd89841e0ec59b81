using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace VelnoLin.Presentation.Scenes3D.Contracts.Annotation
{
    /// <summary>
    /// Creates the scene adapters of the annotation models that it can show.
    /// </summary>
    public interface IAnnotationAdapterFactory
    {
        bool CanCreateAdapterFor(IAnnotationModel annotationModel);

        IAnnotationAdapter<IAnnotationModel> Create(IAnnotationModel annotationModel);
    }

    /// <summary>
    /// Creates the WPF elements of the annotation models that a view shows above its scene, on the screen or in
    /// an off-screen rendering.
    /// </summary>
    public interface IAnnotationWpfFactory
    {
        bool CanCreateAdapterFor(IAnnotationModel annotationModel);

        bool CanCreateOffscreenAdapterFor(IAnnotationModel annotationModel);

        UIElement Create(IAnnotationModel annotationModel);

        UIElement CreateForOffscreen(IAnnotationModel annotationModel, IOffscreenRenderingData offscreenRenderingData);
    }

    /// <summary>
    /// Creates the annotation models that the measurement and annotation interactions draw on a media frame.
    /// </summary>
    public interface IAnnotationModelFactory
    {
        ILengthMeasurementModel CreateLengthMeasurement(IMediaFrameModel mediaFrameModel);

        IAngleMeasurementModel CreateAngleMeasurement(IMediaFrameModel mediaFrameModel);

        IReferenceMeasurementModel CreateReferenceMeasurement(IMediaFrameModel mediaFrameModel);

        IFreeLineDrawingAnnotationModel CreateFreeLineDrawingAnnotationModel(IMediaFrameModel mediaFrameModel);

        IFreeTextAnnotationModel CreateFreeTextAnnotationModel();
    }
}
