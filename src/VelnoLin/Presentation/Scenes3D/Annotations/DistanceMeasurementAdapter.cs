/*
 * Links a length measurement to its stored annotation and keeps the annotation's length and anchor
 * positions in step with the measurement. The constructor subscribes to length changes and seeds
 * the length. Each change then copies the length and the control point positions into the
 * annotation's media anchors, and in a 2D slice scene it also copies the slice normal.
 */
using System;
using System.Linq;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Domain.Measurement;
using VelnoLin.Tools;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Presentation.Common.Arguments;
using VelnoLin.Presentation.Scenes3D.Contracts.Annotation;
using Evvovik.Quatato.Visualization;
using Evvovik.Quatato.Visualization.SceneModelInterfaces;

namespace VelnoLin.Presentation.Scenes3D.Annotations
{
    /// <summary>
    /// Base class for distance measurements
    /// </summary>
    public abstract class DistanceMeasurementAdapter
        : PointBasedMeasurementAdapter<ILengthMeasurementModelBase>,
            IDistanceMeasurementAdapter
    {
        #region Constructors

        protected DistanceMeasurementAdapter(ILengthMeasurementModelBase lengthMeasurementModel, ISceneModelPointBasedMeasurement sceneModel, AnnotationAdapterDIArgs diArgs)
            : base(lengthMeasurementModel, sceneModel, diArgs)
        {
            Guid = lengthMeasurementModel.Guid;
            LengthMeasurement.LengthChangedEvent += OnLengthChangedEvent();
            // The length is not stored: a reopened measurement takes it from its anchors.
            Annotation.Length = LengthMeasurement.Length;
        }

        #endregion Constructors

        public double Length => LengthMeasurement.Length;

        /// <summary>
        /// This is null when the scene model's measurement is not a DistanceMeasurement, because of
        /// the as cast.
        /// </summary>
        protected DistanceMeasurement LengthMeasurement => SceneModel.Measurement as DistanceMeasurement;

        protected override void DeregisterOnPropertyChanges()
        {
            base.DeregisterOnPropertyChanges();
            LengthMeasurement.LengthChangedEvent -= OnLengthChangedEvent();
        }

        private EventHandler OnLengthChangedEvent()
        {
            return (sender, args) =>
            {
                Annotation.Length = LengthMeasurement.Length;
                // Control point i maps to media anchor i, and points beyond the anchor count are
                // skipped; for example, three points and two anchors update only anchors 0 and 1.
                LengthMeasurement.ForEach((controlPoint, i) =>
                {
					if (Annotation.MediaAnchors.Count <= i) return;
                    Annotation.MediaAnchors[i].Position = controlPoint.Position;
                });

                // Only 2D slice scenes set normals; in other scenes the anchors keep their current
                // normal.
                var scene = ((ISceneModelInteractive) SceneModel).Scene as Scene2DSlice;
                if (scene != null)
                {
                    Annotation.MediaAnchors.ForEach(mediaAnchor => mediaAnchor.Normal = scene.ProjectionPlane.DirN);
                }
            };
        }
    }
}
