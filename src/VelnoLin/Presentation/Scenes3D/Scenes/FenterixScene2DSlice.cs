/*
 * A base 2D slice scene that keeps no view state of its own. Panning, slice count, projection
 * plane, ROI, rotation and position are all read from and written to the volume slice projection
 * context. Any property change on the context re-renders the scene. Axis rotations go through an
 * EndoLayoutInteraction. The ROI hit test and the two clipping methods project the ROI bounding
 * box with the inverse of the slice-to-world transformation, so that it can be compared with
 * canvas positions.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Presentation.Scenes3D.Extensions;
using VelnoLin.Tools.Domain.Core;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Media;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Media3D;
using RotationAxis = VelnoLin.Business.MediaManagement.Contracts.BaseTypes.RotationAxis;

namespace VelnoLin.Presentation.Scenes3D.Scenes
{
    /// <summary>
    /// Baseclass for a 2D Scene of a <see cref="IMediaFrameVolSliceProjection"/>.
    /// Provides base methods for rendering the gui elements of a 2D Scene and a scene base implementation for handeling the interactive gui elements.
    /// </summary>
    public abstract class FenterixScene2DSlice<TFocusPoint> : Scene2DSlice
        where TFocusPoint : IFenterixFocusPoint
    {
        /// <summary>
        /// The single holder of state for this scene. Derived scenes keep their own reference to
        /// the same object.
        /// </summary>
        private readonly IMediaFrameVolSliceProjection _context;

        /// <summary>
        /// Creates a new FenterixScene2DSlice Instance
        /// </summary>
        /// <param name="context"></param>
        protected FenterixScene2DSlice(IMediaFrameVolSliceProjection context)
        {
            // The context is stored before subscribing. Because an empty property name is
            // registered, a change to any property causes a full RenderScene.
            _context = context;
            // The subscription is weak, so the context does not keep this scene alive once it is
            // discarded.
            PropertyChangedEventManager.AddHandler(_context, OnPropertyChanged, string.Empty);
        }

        /// <summary>
        /// Gets or sets the focus point.
        /// </summary>
        /// <value>The focus point.</value>
        protected TFocusPoint FocusPoint
        {
            // The cast throws an InvalidCastException if the context does not implement the focus
            // point interface for this TFocusPoint.
            get => ((IMediaFrameModelFenterixFocusPoint<TFocusPoint>)_context).FocusPoint;
            set => ((IMediaFrameModelFenterixFocusPoint<TFocusPoint>)_context).FocusPoint = value;
        }

        /// <inheritdoc />
        public override Vector Panning { get => _context.Panning; set => _context.Panning = value; }

        /// <inheritdoc />
        public override uint SliceCount => _context.SliceCount;

        /// <inheritdoc />
        public override OrientedPlane ProjectionPlane => _context.EffectiveSlice.ToPlane();

        /// <inheritdoc />
        public override RegionOfInterest RegionOfInterest => _context.FocusPoint.Roi;

        /// <inheritdoc />
        public override Evvovik.Quatato.Visualization.Rotation RotationAngle
        {
            get
            {
                var rotation = _context.Rotation;
                // Only U and V are exposed, and the context's Z component is dropped.
                return new Evvovik.Quatato.Visualization.Rotation(rotation.U, rotation.V);
            }
            set
            {
                // The current Z is kept. For example, a context rotation of (10,20,30) set to
                // (5,6) becomes (5,6,30).
                _context.Rotation = new VelnoLin.Tools.Extensions.Rotation(value.U, value.V, _context.Rotation.Z);
            }
        }

        /// <inheritdoc />
        public override void ChangePosition(Point3D position)
        {
            _context.SetPosition(position);
        }

        /// <inheritdoc />
        public override void BoundedPan(Vector delta)
        {
            _context.BoundedPan(delta.X, delta.Y);
        }

        /// <inheritdoc />
        public override void RotateAroundAxis(AxisRotation axisRotation)
        {
            // If the context holds no EndoLayoutInteraction, the current interaction is finished
            // and an endo interaction is installed instead. The rotation in this call is not
            // applied, but later calls take this branch.
            if (_context.Interaction is EndoLayoutInteraction interaction)
            {
                // The mode is reset to rotation so that a rotation is not treated as a path move.
                interaction.EndoInteractionMode = EndoLayoutInteraction.EndoInteractionModeEnum.ENDO_ROTATION;
                switch (axisRotation.RotationState)
                {
                    case InteractionStateEnum.Starting:
                        interaction.Start();
                        break;
                    case InteractionStateEnum.Rotating:
                        // X, and any axis other than Y or Z, maps to U. Y maps to V, and Z maps to
                        // the slice normal N.
                        var rotationAxis = RotationAxis.UAxis;
                        if (axisRotation.RotationAxis == RotAxis.Y)
                        {
                            rotationAxis = RotationAxis.VAxis;
                        }
                        else if (axisRotation.RotationAxis == RotAxis.Z)
                        {
                            rotationAxis = RotationAxis.NAxis;
                        }

                        var rotationRequest = new AxisRotationRequest(rotationAxis, axisRotation.Angle);
                        interaction.RotateAroundAxis(rotationRequest);
                        break;
                    case InteractionStateEnum.Finishing:
                        interaction.Finish();
                        break;
                    default:
                        // Any state other than Starting, Rotating or Finishing throws.
                        throw new ArgumentOutOfRangeException();
                }
            }
            else 
            {
                _context.Interaction.Finish();
                _context.SetInteraction(new EndoLayoutInteraction());
            }
        }

        /// <inheritdoc />
        public override bool IsPointInsideROI(Point canvasPosition)
        {
            var effectiveSlice = _context.EffectiveSlice;
            var transformationMatrix = effectiveSlice.GetToWorldTransformation();
            // The inverse maps world coordinates onto the canvas, so the ROI box ends up in the
            // same space as canvasPosition.
            transformationMatrix.Invert();
            CalculateProjectedRoiBoundingBox(out _, out var bbox, transformationMatrix);

            return bbox.Contains(canvasPosition);
        }

        /// <inheritdoc />
        public override Point ClipCanvasPositionToROI(Point canvasPosition)
        {
            var effectiveSlice = _context.EffectiveSlice;
            var transformationMatrix = effectiveSlice.GetToWorldTransformation();
            transformationMatrix.Invert();
            CalculateProjectedRoiBoundingBox(out _, out var bbox, transformationMatrix);

            // The point is clamped into the projected ROI box.
            return ClampCanvasPosition(canvasPosition, bbox);
        }

        /// <inheritdoc />
        public override Point ClipCanvasBoundingBoxToROI(Point ref2D, Vector offset, Rect objectBoundsAabb)
        {
            var effectiveSlice = _context.EffectiveSlice;
            var toWorldMatrix = effectiveSlice.GetToWorldTransformation();
            // Matrix3D is a struct, so this is a copy. Invert changes only toCanvasMatrix and
            // leaves toWorldMatrix untouched.
            var toCanvasMatrix = toWorldMatrix;
            toCanvasMatrix.Invert();

            CalculateProjectedRoiBoundingBox(out _, out var roiBbox, toCanvasMatrix);
            var constrainedOverlayDisplayBounds = objectBoundsAabb.MoveWithinBounds(offset, roiBbox);
            // This is how far MoveWithinBounds shifted the box. For example, a top-left moving
            // from (10,10) to (15,8) gives (5,-2), so a ref2D of (100,100) becomes (105,98).
            var diff = constrainedOverlayDisplayBounds.TopLeft - objectBoundsAabb.TopLeft;

            return ref2D + diff;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // The sender and the changed property are ignored, so every change causes a full
            // re-render.
            RenderScene();
        }
    }
}
