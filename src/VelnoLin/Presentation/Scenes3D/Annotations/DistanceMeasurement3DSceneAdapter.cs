/*
 * Builds the 3D scene model for a distance measurement by wrapping a Scene3D in a SceneModelConfig
 * together with a point-based measurement. The scene is passed as object and cast, so anything
 * other than a Scene3D throws InvalidCastException.
 */
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaAspects;
using VelnoLin.Presentation.Scenes3D.Contracts;
using VelnoLin.Presentation.Scenes3D.MeasurementViewModels;
using Evvovik.Quatato.Visualization;
using System.Windows.Media.Media3D;

namespace VelnoLin.Presentation.Scenes3D.Annotations;

/// <summary>
/// Represents a DistanceMeasurement3DSceneAdapter.
/// </summary>
public class DistanceMeasurement3DSceneAdapter : DistanceMeasurementAdapter
{
    /// <summary>
    /// Creates the scene model.
    /// </summary>
    /// <param name="scene">The scene.</param>
    /// <param name="measurement">The measurement.</param>
    /// <returns></returns>
    private static SceneModelPointBasedMeasurement3D CreateSceneModel(object scene,
        Evvovik.Quatato.Domain.Measurement.PointBasedMeasurement measurement)
    {
        // Unlike the 2D variant, no text position from a length model is passed here.
        return new SceneModelPointBasedMeasurement3D(
            new SceneModelConfig<Scene3D>((Scene3D) scene),
            measurement);
    }
}
