using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Presentation.Scenes3D.Contracts.Annotation;

namespace VelnoLin.Presentation.Scenes3D.MeasurementViewModels;

/// <summary>
/// Represents an empty annotation adapter.
/// </summary>
/// <seealso cref="IAnnotationAdapter{IAnnotationModel}" />
public class EmptyAnnotationAdapter : IAnnotationAdapter<IAnnotationModel>
{
    /// <summary>
    /// Gets the Annotation.
    /// </summary>
    public IAnnotationModel Annotation => default;

    /// <summary>
    /// Returns if the provided measurement is valid or not.
    /// </summary>
    /// <value>
    /// <c>true</c> if the measurement is valid; otherwise, <c>false</c>.
    /// </value>
    public bool IsValidMeasurement => false;

    /// <summary>
    /// Returns if the annotation is aborted or not.
    /// </summary>
    /// <value>
    /// <c>true</c> if the annotation is aborted; otherwise, <c>false</c>.
    /// </value>
    public bool IsAborted => false;

    /// <summary>
    /// Sets the visibility.
    /// </summary>
    /// <param name="visibility">If set to <c>true</c> [visibility].</param>
    public void SetVisibility(bool visibility)
    {
    }

    /// <summary>
    /// Sets the annotation's selection status.
    /// </summary>
    /// <param name="isSelected"></param>
    public void SetSelected(bool isSelected)
    {
    }

    /// <summary>
    /// Deactivates the adapter.
    /// </summary>
    public void Deactivate()
    {
    }
}
