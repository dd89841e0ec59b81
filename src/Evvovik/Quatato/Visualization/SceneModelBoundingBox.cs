using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.Domain.Core;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using Aabs = System.Windows.Media.Media3D.Rect3D;
using Matrix3D = System.Windows.Media.Media3D.Matrix3D;
using Point3D = System.Windows.Media.Media3D.Point3D;

// ReSharper disable once CheckNamespace
namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Scene model that represents the bounding-box
    /// </summary>
    public partial class SceneModelBoundingBox : SceneModel<Scene3DVolumetric>
    {
        /// <summary>Length (mm) of the world axes drawn from the origin.</summary>
        private const double WorldAxisLength = 50;

        /// <summary>
        /// The world axes from the origin (x red, y green, z blue), the scene extent, the box of the region of
        /// interest and that box moved by the region's transformation, each with its own pen.
        /// </summary>
        public SceneModelBoundingBox(SceneModelConfig<Scene3DVolumetric> config)
            : base(config)
        {
            _penX = new Pen(System.Windows.Media.Colors.Red);
            _penY = new Pen(System.Windows.Media.Colors.Green);
            _penZ = new Pen(System.Windows.Media.Colors.Blue);
            _penSceneExtent = new Pen(System.Windows.Media.Colors.Gray);
            _penBB = new Pen(System.Windows.Media.Colors.Yellow);
            _penTransBB = new Pen(System.Windows.Media.Colors.Orange);
            _worldAxisX = new List<Point3D> { new Point3D(), new Point3D(WorldAxisLength, 0, 0) };
            _worldAxisY = new List<Point3D> { new Point3D(), new Point3D(0, WorldAxisLength, 0) };
            _worldAxisZ = new List<Point3D> { new Point3D(), new Point3D(0, 0, WorldAxisLength) };
        }

        /// <summary>The points moved by the transformation.</summary>
        private static IList<Point3D> TransformPoints(IList<Point3D> points, Matrix3D transform)
        {
            var result = new List<Point3D>(points.Count);
            foreach (var point in points)
            {
                result.Add(transform.Transform(point));
            }
            return result;
        }

        #region SceneModelBase overrides
        /// <summary>
        /// <see cref="SceneModelBase.OnActivate"/>
        /// </summary>
        protected override void OnActivate()
        {
            ////Add Axis renderer
            Add(GetPenXAxis, GetPointsXAxis);
            // Each Add creates a separate line renderer, and renderers are added in this order:
            // axes, scene extent, box, transformed box.
            Add(GetPenYAxis, GetPointsYAxis);
            Add(GetPenZAxis, GetPointsZAxis);

            ////Add Scene Extents renderer
            Add(GetPenForSceneExtentBox, GetPointsForSceneExtentBox);

            ////Add Bounding Box renderer
            Add(GetPenForBoundingBox, GetPointsForBoundingBox);

            ////Add transformed Bounding Box renderer
            Add(GetPenForTransformedBoundingBox, GetPointsForTransformedBoundingBox);
        }
        #endregion

        #region Get methods for providing the specific pen
        private Pen GetPenXAxis()
        {
            return _penX;
        }

        private Pen GetPenYAxis()
        {
            return _penY;
        }

        private Pen GetPenZAxis()
        {
            return _penZ;
        }


        /// <summary>Gets the bounding Pen.</summary>
        private Pen GetPenForBoundingBox()
        {
            return _penBB;
        }


        /// <summary>
        /// Gets the transformed bounding pen.
        /// </summary>
        private Pen GetPenForTransformedBoundingBox()
        {
            return _penTransBB;
        }

        /// <summary>
        /// Gets the scene extent pen.
        /// </summary>
        private Pen GetPenForSceneExtentBox()
        {
            return _penSceneExtent;
        }
        #endregion

        #region Get methods for providing the specific Points

        private IList<Point3D> GetPointsXAxis()
        {
            return _worldAxisX;
        }

        private IList<Point3D> GetPointsYAxis()
        {
            return _worldAxisY;
        }

        private IList<Point3D> GetPointsZAxis()
        {
            return _worldAxisZ;
        }

        /// <summary>
        /// Gets the points for bounding box.
        /// </summary>
        private IList<Point3D> GetPointsForBoundingBox()
        {
            var roi = Scene.RegionOfInterest;
            // The type must match exactly, so a subclass of BoxRoi is not drawn.
            if (roi.GetType() == typeof(BoxRoi))
            {
                var bb = ((BoxRoi)roi).Box;
                return CalcPointsForBox(bb);
            }
            // For any other region of interest an empty list is returned, so the renderer draws
            // nothing instead of failing.
            return new List<Point3D>();
        }

        /// <summary>
        /// Gets the points for transformed bounding box.
        /// </summary>
        private IList<Point3D> GetPointsForTransformedBoundingBox()
        {
            var roi = Scene.RegionOfInterest;
            // Same exact-type check as for the untransformed box.
            if (roi.GetType() == typeof(BoxRoi))
            {
                var transform = ((BoxRoi)roi).CurrentTransform.GetFinalMatrix();
                var bb = ((BoxRoi)roi).Box;
                // The corners are worked out in the box's own space, then moved by the region's
                // final matrix.
                return TransformPoints(CalcPointsForBox(bb), transform);
            }
            return new List<Point3D>();
        }

        /// <summary>
        /// Gets the points for scene extent box.
        /// </summary>
        private IList<Point3D> GetPointsForSceneExtentBox()
        {
            // The cast assumes the scene is a Scene; any other scene type throws here.
            var bb = ((Scene)Scene).SceneExtent.Box;
            return CalcPointsForBox(bb);
        }


        /// <summary>
        /// Calculates the points for box.
        /// </summary>
        /// <param name="box">The box.</param>
        private IList<Point3D> CalcPointsForBox(Aabs box)
        {
            // Points come in pairs, each pair a line segment: 12 box edges plus 3 marker lines
            // from the centre.
            var result = new List<Point3D>();

            // For a box at (0,0,0) of size (10,20,30), left=0, right=10, bottom=0, top=20,
            // front=0, back=30.
            double left = box.X;
            double bottom = box.Y;
            double front = box.Z;
            double right = box.X + box.SizeX;
            double top = box.Y + box.SizeY;
            double back = box.Z + box.SizeZ;

            // These eight points are the four edges running along X, on each combination of
            // top/bottom and front/back.
            result.Add(new Point3D(right, bottom, back));
            result.Add(new Point3D(left, bottom, back));
            result.Add(new Point3D(right, top, back));
            result.Add(new Point3D(left, top, back));
            result.Add(new Point3D(right, top, front));
            result.Add(new Point3D(left, top, front));
            result.Add(new Point3D(right, bottom, front));
            result.Add(new Point3D(left, bottom, front));
            // These eight points are the four edges running along Z.
            result.Add(new Point3D(right, bottom, back));
            result.Add(new Point3D(right, bottom, front));
            result.Add(new Point3D(right, top, back));
            result.Add(new Point3D(right, top, front));
            result.Add(new Point3D(left, bottom, back));
            result.Add(new Point3D(left, bottom, front));
            result.Add(new Point3D(left, top, back));
            result.Add(new Point3D(left, top, front));
            // These eight points are the four edges running along Y.
            result.Add(new Point3D(right, top, front));
            result.Add(new Point3D(right, bottom, front));
            result.Add(new Point3D(right, top, back));
            result.Add(new Point3D(right, bottom, back));
            result.Add(new Point3D(left, top, front));
            result.Add(new Point3D(left, bottom, front));
            result.Add(new Point3D(left, top, back));
            result.Add(new Point3D(left, bottom, back));
            // Three 5-unit segments start at the centre, one along each positive axis; for the box
            // above the X marker goes from (5,10,15) to (10,10,15).
            result.Add(new Point3D(left + box.SizeX * 0.5, bottom + box.SizeY * 0.5, front + box.SizeZ * 0.5));
            result.Add(new Point3D(left + box.SizeX * 0.5 + 5, bottom + box.SizeY * 0.5, front + box.SizeZ * 0.5));
            result.Add(new Point3D(left + box.SizeX * 0.5, bottom + box.SizeY * 0.5, front + box.SizeZ * 0.5));
            result.Add(new Point3D(left + box.SizeX * 0.5, bottom + box.SizeY * 0.5 + 5, front + box.SizeZ * 0.5));
            result.Add(new Point3D(left + box.SizeX * 0.5, bottom + box.SizeY * 0.5, front + box.SizeZ * 0.5));
            result.Add(new Point3D(left + box.SizeX * 0.5, bottom + box.SizeY * 0.5, front + box.SizeZ * 0.5 + 5));
            return result;
        }
        #endregion

        #region Add renderer
        private void Add(Func<Pen> penSource, Func<IList<Point3D>> pointSource)
        {
            // Pen and points are passed as delegates, so each draw reads the current region of
            // interest and pens.
            var renderer = new RendererLines(Priorities.Renderers[typeof(SceneModelBoundingBox)], Scene, pointSource, LineRenderMode.LineList, penSource);
            AddRenderer(renderer);
        }
        #endregion

        #region Fields
        /// <summary>
        /// The pen for the bounding box
        /// </summary>
        private Pen _penBB;

        /// <summary>
        /// The pen for the transformed bounding box
        /// </summary>
        private Pen _penTransBB;

        /// <summary>
        /// The pen for the Scene Extent box
        /// </summary>
        private Pen _penSceneExtent;

        private Pen _penX;
        private Pen _penY;
        private Pen _penZ;

        /// <summary>
        /// stores the world coordinates of the X-Axis
        /// </summary>
        private IList<Point3D> _worldAxisX;

        /// <summary>
        /// stores the world coordinates of the Y-Axis
        /// </summary>
        private IList<Point3D> _worldAxisY;

        /// <summary>
        /// stores the world coordinates of the Z-Axis
        /// </summary>
        private IList<Point3D> _worldAxisZ;
        #endregion
    }
}
