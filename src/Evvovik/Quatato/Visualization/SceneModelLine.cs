using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.CppCliLib.Extensions;
using Evvovik.Quatato.Utilities;
using Pen = Evvovik.Quatato.Utilities.Pen;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// This SceneModel represents a line defined by point list.
    /// </summary>
    /// <seealso cref="Evvovik.Quatato.Visualization.SceneModelLineBase{VelnoLin.Visualization.Core43OpenGL.Scene}" />
    /// <seealso cref="Evvovik.Quatato.Visualization.IMovable" />
    /// <seealso cref="Evvovik.Quatato.Visualization.IHitTestPoint2D" />
    public class SceneModelLine : SceneModelLineBase<Scene>, IMovable, IHitTestPoint2D
    {
        /// <summary>
        /// The point list
        /// </summary>
        private readonly IPoint3DList _pointList;

        /// <summary>
        /// Initializes a new instance of the <see cref="SceneModelLine"/> class.
        /// </summary>
        /// <param name="config">The configuration.</param>
        /// <param name="pointList">The point list.</param>
        public SceneModelLine(SceneModelConfig<Scene> config, IPoint3DList pointList)
            : base(config, new Pen(Colors.Yellow, DashStyles.DashDot, 4.0))
        {
            // A null list is rejected here because rendering, hit testing and moving all read it
            // without further checks.
            if (pointList == null)
            {
                throw new ArgumentNullException(nameof(pointList));
            }

            _pointList = pointList;
            IsVisible = true;
            // HitTestWithPoint is the default; the ray mode below is used only when a caller switches it.
            LineRenderMode = LineRenderMode.Devices;
            HitTestMode = HitTestMode.HitTestWithPoint;
        }

        /// <summary>
        /// Gets or sets the hit test mode.
        /// </summary>
        /// <value>
        /// The hit test mode.
        /// </value>
        public HitTestMode HitTestMode { get; set; }

        /// <summary>
        /// Called when activate.
        /// </summary>
        protected override void OnActivate()
        {
            var renderer = new RendererLines(RendererPriority, Scene, () =>
            {
                if (!IsVisible)
                {
                    // An empty list rather than null is returned so the renderer simply draws
                    // nothing.
                    IList<Point3D> empty = new List<Point3D>();
                    return empty;
                }

                return GetPoints();
            }, LineRenderMode, () => LinePen);

            AddRenderer(renderer);

            if (EnableInteracting)
            {
                // The interactor receives the points in canvas coordinates, converted on every
                // call so they follow pans and zooms.
                var interactor = new InteractorMovable(InteractorPriority, Scene, this, () => GetPoints().Select(p => Scene.PatientToCanvas(p)));
                AddInteractor(interactor);
            }
        }

        /// <summary>
        /// Gets the points.
        /// </summary>
        /// <returns></returns>
        private IList<Point3D> GetPoints()
        {
            return _pointList.Points;
        }

        /// <summary>
        /// Gets the reference point.
        /// </summary>
        /// <value>
        /// The reference point.
        /// </value>
        public Point3D ReferencePoint => _pointList.Position;

        /// <summary>
        /// Hit tests the specified 2D windows point.
        /// </summary>
        /// <param name="point">2D windows point.</param>
        /// <param name="tolerance">The tolerance in pixels.</param>
        /// <returns></returns>
        public bool HitTest(Point point, double tolerance)
        {
            if (!IsVisible)
            {
                return false;
            }
            if (_pointList.Points == null)
            {
                return false;
            }
            var renderDeviceDimensions = Scene.RenderDevice.CurrentDimensions;
            if (HitTestMode == HitTestMode.HitTestWithRay)
            {
                var ray = Scene.GetRayFromCanvasPixel(point);

                // Fewer than two points give no segment, so this mode then reports no hit.
                for (var i = 0; i < _pointList.Points.Count - 1; i++)
                {
                    var cpProj = Scene.RenderDevice.WorldToCanvasPixel(Scene.PatientToProjection(_pointList.Points[i]), renderDeviceDimensions);
                    var cpNextProj = Scene.RenderDevice.WorldToCanvasPixel(Scene.PatientToProjection(_pointList.Points[i + 1]), renderDeviceDimensions);

                    // The ray's end points are projected to canvas pixels on every pass; with Z
                    // set to 0 the distance is measured in the 2D canvas plane, in pixels like the
                    // tolerance.
                    var p1 = Scene.RenderDevice.WorldToCanvasPixel(Scene.PatientToProjection(ray.Start), renderDeviceDimensions);
                    var p2 = Scene.RenderDevice.WorldToCanvasPixel(Scene.PatientToProjection(ray.End), renderDeviceDimensions);

                    var dist = VelnoLin.Tools.CppCliLib.Intersectiond.DistanceLineSegmentToLineSegment(
                        new Point3D(cpProj.X, cpProj.Y, 0), new Point3D(cpNextProj.X, cpNextProj.Y, 0),
                        new Point3D(p1.X, p1.Y, 0), new Point3D(p2.X, p2.Y, 0));

                    if (dist < tolerance)
                    {
                        // the distance between the canvas point and the line segment in the plane of ray is smaller than the given tolerance. 
                        return true;
                    }
                }
            }
            else
            {
                return HitTestWithPoint(point, _pointList.Points, tolerance);
            }

            return false;
        }

        /// <summary>
        /// Determines whether this instance can move to the specified target point.
        /// </summary>
        /// <param name="targetPoint">The target point.</param>
        /// <returns>
        ///   <c>true</c> if this instance can move to the specified target point; otherwise, <c>false</c>.
        /// </returns>
        public bool CanMoveTo(Point3D targetPoint)
        {
            // Any target is accepted; the move goes straight to the point list's position.
            return true;
        }

        /// <summary>
        /// Moves to the specified target point.
        /// </summary>
        /// <param name="targetPoint">The target point.</param>
        public void MoveTo(Point3D targetPoint)
        {
            _pointList.Position = targetPoint;
        }
    }
}
