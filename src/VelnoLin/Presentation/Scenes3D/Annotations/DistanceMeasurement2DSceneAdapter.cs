/*
 * Shows a length measurement as a distance line with a label in a 2D scene slice. The constructor
 * builds the measurement from the model's anchors, wraps it in a slice scene model through
 * CreateSceneModel and hands that to the base adapter. It then subscribes to the annotation's
 * LengthUnit, so UpdateUnit pushes the unit's mapping factor and display text into the measurement
 * and renders again. Deactivation drops the property subscriptions before the base adapter
 * deactivates.
 */
using VelnoLin.Presentation.Common.Contracts.Extensions;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaAspects;
using VelnoLin.Presentation.Scenes3D.Contracts;
using VelnoLin.Presentation.Scenes3D.MeasurementViewModels;
using VelnoLin.Tools.CppCliLib;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Domain.Measurement;
using Evvovik.Quatato.UI;
using Evvovik.Quatato.Visualization;
using System.Windows.Media.Media3D;
using Point3D = System.Windows.Media.Media3D.Point3D;

namespace VelnoLin.Presentation.Scenes3D.Annotations;

/// <summary>
///     Represents a DistanceMeasurement2DSceneAdapter.
/// </summary>
public sealed class DistanceMeasurement2DSceneAdapter : DistanceMeasurementAdapter
{
    /// <summary>
    /// Only exactly two anchors yield a measured segment, running from anchor 0's position to
    /// anchor 1's position. Any other count, such as 0, 1 or 3, gives an empty DistanceMeasurement.
    /// </summary>
    public DistanceMeasurement2DSceneAdapter(Scene2D scene, ILengthMeasurementModelBase lengthMeasurementModel, VelnoLin.Presentation.Common.Arguments.AnnotationAdapterDIArgs diArgs)
        : base(lengthMeasurementModel, CreateSceneModel(lengthMeasurementModel.MediaAnchors.Count == 2
                   ? new DistanceMeasurement(lengthMeasurementModel.MediaAnchors[0].Position, lengthMeasurementModel.MediaAnchors[1].Position)
                   : new DistanceMeasurement(), lengthMeasurementModel, scene), diArgs)
    {
        // The label takes the frame's unit now and whenever it changes (a reference line's calibration).
        Listener.Attach(Annotation, annotation => annotation.LengthUnit, UpdateUnit);
        UpdateUnit();
    }

    /// <summary>
    /// Chaining to the main constructor runs first, so the scene model exists before its text size
    /// is set. The cast holds because CreateSceneModel always returns a
    /// SceneModelPointBasedMeasurement2DSlice.
    /// </summary>
    public DistanceMeasurement2DSceneAdapter(Scene2D scene, double fontSize, ILengthMeasurementModelBase lengthMeasurementModel, VelnoLin.Presentation.Common.Arguments.AnnotationAdapterDIArgs diArgs)
        : this(scene, lengthMeasurementModel, diArgs)
    {
        ((SceneModelPointBasedMeasurement2DSlice)SceneModel).Text.Size = fontSize;
    }

    /// <summary>
    /// Deactivates the adapter.
    /// </summary>
    public override void OnDeactivateOverride()
    {
        // Property handlers are removed while the adapter is still active, so a late unit change
        // no longer reaches UpdateUnit.
        DeregisterOnPropertyChanges();

        base.OnDeactivateOverride();
    }

    /// <summary>
        ///     Creates the scene model.
        /// </summary>
        /// <param name="distanceMeasurement">The distance measurement.</param>
        /// <param name="lengthMeasurementModel">The length measurement model.</param>
        /// <param name="scene">The scene.</param>
        /// <returns></returns>
        private static ISceneModelPointBasedMeasurement CreateSceneModel(
            object distanceMeasurement,
            ILengthMeasurementModelBase lengthMeasurementModel,
            object scene)
        {
            // Both arguments arrive as object and are cast here. A scene that is not a Scene2D, or
            // a measurement that is not a PointBasedMeasurement, throws InvalidCastException. The
            // label starts at the model's stored TextPosition.
            return new SceneModelPointBasedMeasurement2DSlice(
                new SceneModelConfig<Scene2D>((Scene2D) scene),
                (Evvovik.Quatato.Domain.Measurement.PointBasedMeasurement) distanceMeasurement,
                lengthMeasurementModel.TextPosition);
        }

        /// <summary>
        ///     Updates the unit and renders the measurement.
        /// </summary>
        private void UpdateUnit()
        {
            ((Evvovik.Quatato.Domain.Measurement.DistanceMeasurement) SceneModel.Measurement).UpdateUnit(
                Annotation.LengthUnit.MappingFactor,
                Annotation.LengthUnit.LogicalUnit.ToDisplayText());

            // Rendering follows the unit update so the drawn label shows the new factor and unit
            // text.
            Render();
        }
    }
