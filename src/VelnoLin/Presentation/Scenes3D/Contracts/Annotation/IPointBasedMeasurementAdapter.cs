using System;

namespace VelnoLin.Presentation.Scenes3D.Contracts.Annotation
{
    /// <summary>
    /// Interface for a point based measurement annotation style.
    /// </summary>
    /// <seealso cref="VelnoLin.Presentation.Scenes3D.Contracts.Annotation.IAnnotationAdapter" />
    public interface IPointBasedMeasurementAdapter : IAnnotationAdapter
    {
        /// <summary>
        /// Gets / sets the guid.
        /// </summary>
        Guid Guid { get; set; }

        /// <summary>
        /// Gets the measurement text.
        /// </summary>
        String MeasurementText { get; }

        /// <summary>
        /// Gets / sets the line color.
        /// </summary>
        System.Windows.Media.Color LineColor { get; set; }

        /// <summary>
        /// Gets / sets the line thickness.
        /// </summary>
        double LineThickness { get; set; }

        /// <summary>
        /// Starts the measurement.
        /// </summary>
        /// <param name="measurementFinished">The measurement finished.</param>
        void Start(System.Action measurementFinished);

        /// <summary>
        /// Trys to finish the measurement.
        /// </summary>
        /// <returns>True if successful.</returns>
        Boolean TryFinish();
    }
}
