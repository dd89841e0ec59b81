using System;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;

namespace VelnoLin.Presentation.Scenes3D.Contracts.Annotation
{
    /// <summary>
    /// An adapter that shows one annotation model of the media frame in a scene.
    /// </summary>
    public interface IAnnotationAdapter<out T> : IAnnotationAdapter
        where T : IAnnotationModel
    {
        T Annotation { get; }
    }

    /// <summary>
    /// An adapter of a measurement that the user draws point by point.
    /// </summary>
    public interface IPointBasedMeasurementAdapter<out T> : IWidgetAnnotationAdapter<T>
        where T : IAnnotationModel
    {
        String MeasurementText { get; }

        System.Windows.Media.Color LineColor { get; set; }

        double LineThickness { get; set; }
    }

    /// <summary>
    /// An adapter whose annotation is drawn by an interaction of its scene model, which it starts and finishes.
    /// </summary>
    public interface IWidgetAnnotationAdapter<out T> : IAnnotationAdapter<T>
        where T : IAnnotationModel
    {
        void Start(Action interactionFinished, Action interactionCancelled);

        void Finish();
    }

    /// <summary>
    /// The adapter of a distance measurement.
    /// </summary>
    public interface IDistanceMeasurementAdapter
    {
        double Length { get; }
    }

    /// <summary>
    /// The adapter of an angle measurement.
    /// </summary>
    public interface IAngleMeasurementAdapter
    {
    }
}
