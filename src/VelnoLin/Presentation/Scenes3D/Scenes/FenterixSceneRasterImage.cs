/*
 * Adapts a raster image model to the 2D scene base. Panning and the region of interest are read
 * from and written to the model. The projection plane is rebuilt from the model's mirroring and
 * rotation on every request instead of being cached. Conversions between patient and projection
 * space go through that rebuilt plane, and the ROI hit-testing and clamping helpers go through the
 * projected ROI rectangle. Any property change on the model triggers a re-render.
 */
using System.ComponentModel;
using System.Security;
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Media.Contracts;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization;
using InteractionStateEnum = Evvovik.Quatato.Visualization.InteractionStateEnum;

namespace VelnoLin.Presentation.Scenes3D.Scenes
{
    public class FenterixSceneRasterImage : Scene2D
    {
        private readonly IMediaFrameRasterImageModel _context = null;

        public FenterixSceneRasterImage(IMediaFrameRasterImageModel context)
        {
            _context = context;
            // Passing an empty property name subscribes to every property change of the model, and
            // the weak event manager keeps the model from holding this scene alive through the
            // handler.
            PropertyChangedEventManager.AddHandler(_context, OnContextPropertyChanged, string.Empty);
        }

        /// <summary>
        /// Computed afresh on each read, so a changed mirroring or rotation value is picked up
        /// without any invalidation step.
        /// </summary>
        public override OrientedPlane ProjectionPlane => GetMirroredAndRotatedPlane();

        public override Vector Panning
        {
            get => _context.Panning;
            set => _context.Panning = value;
        }

        public override VelnoLin.Tools.Domain.Core.RegionOfInterest RegionOfInterest => _context.FocusPoint.Roi;

        public override void BoundedPan(Vector delta)
        {
            _context.BoundedPan(delta.X, delta.Y);
        }

        public override Point3D PatientToProjection(Point3D worldCoord)
        {
            var mirroredAndRotatedRect = GetMirroredAndRotatedPlane();
            var worldToSlice = mirroredAndRotatedRect.GetToWorldTransformation();
            // The plane's transformation maps slice to world, so it is inverted to go from patient
            // coordinates into the slice; ProjectionToPatient uses the same transform uninverted,
            // so the two methods are inverses of each other.
            worldToSlice.Invert();

            return worldToSlice.Transform(worldCoord);
        }

        public override Point3D ProjectionToPatient(Point3D projectionCoord)
        {
            var mirroredAndRotatedRect = GetMirroredAndRotatedPlane();
            var sliceToWorld = mirroredAndRotatedRect.GetToWorldTransformation();

            return sliceToWorld.Transform(projectionCoord);
        }

        public override bool IsPointInsideROI(Point canvasPosition)
        {
            // Only the canvas-space rectangle is used, and the identity matrix adds no extra
            // transform to the projection.
            CalculateProjectedRoiBoundingBox(out _, out var roiRect, Matrix3D.Identity);
            return roiRect.Contains(canvasPosition);
        }

        public override Point ClipCanvasPositionToROI(Point canvasPosition)
        {
            CalculateProjectedRoiBoundingBox(out _, out var roiRect, Matrix3D.Identity);
            return ClampCanvasPosition(canvasPosition, roiRect);
        }

        public override Point ClipCanvasBoundingBoxToROI(Point ref2D, Vector offset, Rect objectBoundsAabb)
        {
            // apply the bounding according to the roi rect
            CalculateProjectedRoiBoundingBox(out _, out var canvasRoi, Matrix3D.Identity);
            var clampedBox = objectBoundsAabb.MoveWithinBounds(offset, canvasRoi);
            // then apply the difference between these two things to the cursor position
            var newOffsetFromCursor = clampedBox.TopLeft - objectBoundsAabb.TopLeft;
            // For example, if clamping moves the box's top-left from (100, 50) to (80, 50), the
            // returned reference point is ref2D shifted by (-20, 0).
            return ref2D + newOffsetFromCursor;
        }

        private OrientedPlane GetMirroredAndRotatedPlane()
        {
            var mirroredRect = new Matrix3D();

            // Horizontal flips x, Vertical flips y and All flips both; any other mirroring value
            // leaves both axes unflipped.
            var horizontalFlip = _context.Mirroring == AxisAligned2DMirroring.Horizontal || _context.Mirroring == AxisAligned2DMirroring.All ? -1d : 1d;
            var verticalFlip = _context.Mirroring == AxisAligned2DMirroring.Vertical || _context.Mirroring == AxisAligned2DMirroring.All ? -1d : 1d;

            // Scaling to mirroring
            mirroredRect.Scale(new Vector3D(horizontalFlip, verticalFlip, 1));
            // Rotating around axis center
            var z = new Vector3D(0, 0, 1);
            // A single-axis reflection reverses the sense of rotation, so the angle is negated for
            // Horizontal or Vertical; with All the two flips cancel and the angle is kept. Because
            // Rotate appends, the scale is applied first. For example, Rotation 30 with Horizontal
            // scales x by -1 and then rotates by -30 degrees about z.
            var angle = _context.Mirroring == AxisAligned2DMirroring.Horizontal || _context.Mirroring == AxisAligned2DMirroring.Vertical ? -_context.Rotation : _context.Rotation;
            mirroredRect.Rotate(new Quaternion(z, angle));

            // Convert to axial oriented plane
            return new OrientedPlane(
                mirroredRect.Transform(OrientedRectangle.Axial.P),
                mirroredRect.Transform(OrientedRectangle.Axial.U),
                mirroredRect.Transform(OrientedRectangle.Axial.V));
        }

        private void OnContextPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Any model property triggers a full re-render, including ones that do not affect the
            // plane.
            RenderScene();
        }
    }
}
