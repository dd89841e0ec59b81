using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Presentation.Scenes3D.Extensions;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization;

namespace VelnoLin.Presentation.Scenes3D.Scenes
{
  /// <summary>
  /// Projection of a spline-defined ROI onto a flat scene; panning state lives in the focus-point
  /// context, so several views sharing one context pan together.
  /// </summary>
  public class FenterixSceneSplineRoiProjection : Scene2DProjectionSplineRoi
  {
    private readonly IMediaFrameSplineRoiFocusPoint _context;
    private readonly OrientedPlane _projectionPlane;

    public FenterixSceneSplineRoiProjection(IMediaFrameSplineRoiFocusPoint context)
    {
      this._context = context;
      // Patient and projection coordinates are the same here, so the plane is the X-Y plane at the origin.
      this._projectionPlane = new OrientedPlane(new Point3D(0, 0, 0), new Vector3D(1, 0, 0), new Vector3D(0, 1, 0));
    }

    /// <summary>
    /// Panning vector to transform from projection coordinate system to canvas coordinate system.
    /// </summary>
    public override Vector Panning
    {
      // Reads and writes go straight through to the context; this class holds no panning copy of
      // its own.
      get => _context.Panning;
      set => _context.Panning = value;
    }

    /// <summary>
    /// Apply transformation from patient into projection coordinate system without any bounding or panning.
    /// </summary>
    public override Point3D PatientToProjection(Point3D worldCoord) => worldCoord;

    /// <summary>
    /// Apply transformation from projection into patient coordinate system without any bounding or panning.
    /// </summary>
    public override Point3D ProjectionToPatient(Point3D projectionCoord) => projectionCoord;

    /// <summary>
    ///  Plane of projection normals look into.
    /// </summary>
    public override OrientedPlane ProjectionPlane => _projectionPlane;

    /// <summary>
    /// Pans the scene with actively restricting the panning to the bounds of the visualized objects.
    /// </summary>
    public override void BoundedPan(Vector delta)
    {
      // Bounding is left to the context; only the X and Y parts of the delta are passed on.
      _context.BoundedPan(delta.X, delta.Y);
    }

    /// <summary>
    ///  Returns true, if the given canvas position is inside of the ROI otherwise false.
    /// </summary>
    public override bool IsPointInsideROI(Point canvasPosition)
    {
      // The bounding box output is unused here; only the display rectangle, computed with an
      // identity transform, decides containment.
      Rect bb, display;
      CalculateProjectedRoiBoundingBox(out bb, out display, Matrix3D.Identity);
      return display.Contains(canvasPosition);
    }

    /// <summary>
    /// Clips the given coordinates to the ROI.
    /// </summary>
    /// <remarks>
    ///  Use case: e.g. during resizing of objects, make sure, none of the bounding box's edges are moved outside of the ROI.
    /// </remarks>
    public override Point ClipCanvasPositionToROI(Point canvasPosition)
    {
      Rect bb, display;
      CalculateProjectedRoiBoundingBox(out bb, out display, Matrix3D.Identity);
      // Clamping is against the axis-aligned display rectangle, so a point can stay inside it yet
      // lie outside the curved region itself.
      return this.ClampCanvasPosition(canvasPosition, display);
    }

    /// <summary>
    /// Clips the given bounding box to the ROI (including moving/panning).
    /// </summary>
    /// <remarks>
    ///  Use case: e.g. during movement actions, make sure, none of the bounding box's edges are moved outside of the ROI.
    /// </remarks>
    public override Point ClipCanvasBoundingBoxToROI(Point ref2D, Vector offset, Rect objectBoundsAabb)
    {
      Rect bb, display;
      CalculateProjectedRoiBoundingBox(out bb, out display, Matrix3D.Identity);

      // The object's box is moved by the offset and kept within the display rectangle; the shift
      // actually applied is read back from the top-left corner.
      Rect newObjectBoundsAabb = objectBoundsAabb.MoveWithinBounds(offset, display);
      Vector delta = newObjectBoundsAabb.TopLeft - objectBoundsAabb.TopLeft;

      // The reference point moves by the applied shift, not the requested offset. Example: offset
      // (10, 0) with only 4 units of room left gives ref2D + (4, 0).
      return ref2D + delta;
    }


  }
}
