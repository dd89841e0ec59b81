/*
 * Connects an angle annotation model to a 2D slice overlay in both directions. The static factory
 * builds the overlay's angle measurement from the model's anchors before the base constructor
 * runs. The constructor then subscribes to angle changes. Each change writes the new angle and
 * control point positions back into the model. Deactivation deregisters listeners before running
 * the base cleanup.
 */
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Domain.Measurement;
using Evvovik.Quatato.Visualization;
using System;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Presentation.Common.Arguments;
using VelnoLin.Presentation.Scenes3D.Contracts.Annotation;
using VelnoLin.Tools.Extensions;
namespace VelnoLin.Presentation.Scenes3D.Annotations;
/// <summary>
/// Adapter class for handling angle measurement annotation models.
/// </summary>
public sealed class AngleMeasurementAdapter : PointBasedMeasurementAdapter<IAngleMeasurementModel>,
                                               IAngleMeasurementAdapter
{
    public AngleMeasurementAdapter(Scene2D scene, IAngleMeasurementModel annotation, AnnotationAdapterDIArgs diArgs)
        : base(annotation, CreateSceneModel(annotation, scene), diArgs)
    {
        // The measurement read here is the one CreateSceneModel produced, so it is always an
        // AngleMeasurement.
        AngularMeasurement.AngleChangedEvent += OnAngleChangedEvent();
    }

    /// <summary>
    /// Creates an overlay for an angleMeasurementAnnotationModel.
    /// </summary>
    static SceneModelPointBasedMeasurement2DSlice CreateSceneModel(object annotationModel, object scene)
    {
        // Anything other than exactly three anchors, for example two, gets an empty
        // AngleMeasurement with no seeded points, while the label position is kept.
        if (((IAnchoredAnnotationModel)annotationModel).MediaAnchors.Count != 3)
        {
            var measurement = new AngleMeasurement();

            return new SceneModelPointBasedMeasurement2DSlice(new SceneModelConfig<Scene2D>((Scene2D)scene), measurement, ((ILabeledAnnoation)annotationModel).TextPosition);
        }

        // Anchors 0, 1 and 2 are passed to the measurement in list order.
        var angularMeasurement = new AngleMeasurement(((IAnchoredAnnotationModel)annotationModel).MediaAnchors[0].Position,
                                                      ((IAnchoredAnnotationModel)annotationModel).MediaAnchors[1].Position,
                                                      ((IAnchoredAnnotationModel)annotationModel).MediaAnchors[2].Position);

        return new SceneModelPointBasedMeasurement2DSlice(new SceneModelConfig<Scene2D>((Scene2D)scene), angularMeasurement, ((ILabeledAnnoation)annotationModel).TextPosition);
    }

    /// <summary>
    /// The as-cast yields null if the measurement is ever replaced by another type.
    /// </summary>
    private AngleMeasurement AngularMeasurement => SceneModel.Measurement as AngleMeasurement;

    /// <summary>
    /// Gets called when this adapter is deactivated.
    /// </summary>
    public override void OnDeactivateOverride()
    {
        DeregisterOnPropertyChanges();

        base.OnDeactivateOverride();
    }


    protected override void DeregisterOnPropertyChanges()
    {
        base.DeregisterOnPropertyChanges();

        AngularMeasurement.AngleChangedEvent -= OnAngleChangedEvent();
    }

    private EventHandler OnAngleChangedEvent() => (sender, args) =>
    {
        Annotation.Angle = AngularMeasurement.Angle;

        SceneModel.Measurement.ForEach((controlPoint, index) =>
        {
            // The guard keeps writes within the anchor list: with two anchors and three control
            // points, only the first two anchors are updated.
            if (Annotation.MediaAnchors.Count <= index) return;

            Annotation.MediaAnchors[index].Position = controlPoint.Position;
        });
    };
}
