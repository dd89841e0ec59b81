/*
 * Drives a spline ROI on a volume slice projection. Position changes are forwarded to the model.
 * The ROI bounding box comes from where the scene extent cuts the projection plane. ROI drags are
 * turned from slice-axis deltas into patient-space moves, which are dropped when they would leave
 * the region of interest.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using Point = System.Windows.Point;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization;
using InteractionStateEnum = Evvovik.Quatato.Visualization.InteractionStateEnum;


namespace VelnoLin.Presentation.Scenes3D.Scenes
{
    public class FenterixSplineRoiScene : FenterixScene2DSlice<ISplineRoiFocusPoint>
    {
        private readonly IMediaFrameVolSliceProjection _context = null;

        public FenterixSplineRoiScene(IMediaFrameVolSliceProjection context) : base(context)
        {
            _context = context;
        }

        public override void ChangePosition(Point3D position)
        {
            _context.SetPosition(position);
        }

        public override void CalculateProjectedRoiBoundingBox(RenderDeviceDimensions dims,
            out Rect framebufferRect, out Rect canvasRect, Matrix3D worldToSliceTransform)
        {
            // These are the points where the scene's bounding box cuts the current projection
            // plane; their bounding rectangle in framebuffer and in canvas space forms the
            // projected ROI box.
            var aabbFptsPs = SceneExtent.GetIntersectionPointsWithPlane(ProjectionPlane);

            var framebufferFptsPs = aabbFptsPs.Select(p => PatientToFramebuffer(p));
            framebufferRect = framebufferFptsPs.GetBoundingRect();
            var canvasFptsPs = aabbFptsPs.Select(p => PatientToCanvas(p, dims));
            canvasRect = canvasFptsPs.GetBoundingRect();
        }

        public override void RoiPositionDeltaFunction(Vector3D movementDiff, InteractionStateEnum interactionState)
        {
            // X moves along the slice's U axis, Y moves against V and Z moves along the normal
            // U×V. For a delta of (2, 3, 0), the ROI position shifts by 2U − 3V.
            var u = _context.Slice.U * movementDiff.X;
            var v = _context.Slice.V * movementDiff.Y;
            var w = Vector3D.CrossProduct(_context.Slice.U, _context.Slice.V) * movementDiff.Z;

            var position = _context.FocusPoint.RoiPosition + u - v + w;

            // A move that would leave the region of interest is ignored rather than clamped, so
            // the ROI stays where it was.
            if (!RegionOfInterest.IsRoiPointInside(position)) return;

            FocusPoint = FocusPoint.ChangeRoiPosition(position);
        }
    }
}
