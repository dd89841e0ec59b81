using Evvovik.Quatato.Utilities;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Collections.Generic;
using VelnoLin.Tools.CppCliLib;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Shared state for line overlays. The selection pen starts as the same pen as LinePen until it
    /// is set.
    /// </summary>
    public abstract class SceneModelLineBase<TScene> : SceneModel<TScene> where TScene : Scene
    {
        protected SceneModelLineBase(SceneModelConfig<TScene> config, Pen linePen) : base(config)
        {
            LinePen = linePen;
            SelectionLinePen = linePen;
        }


        #region public properties

        /// <summary>
        /// The pen which is used to draw the lines
        /// </summary>
        public Pen SelectionLinePen
        {
            get; set;
        }
        /// <summary>
        /// The pen which is used to draw the lines
        /// </summary>
        public Pen LinePen
        {
            get;
            set;
        }
        /// <summary>
        /// The LineRenderMode which is used to render the line
        /// </summary>
        public LineRenderMode LineRenderMode
        {
            get; set;
        }

        /// <summary>
        /// model visibility (if model is not visible no overlays will be created)
        /// </summary>
        public bool IsVisible
        {
            get; set;
        }


        /// <summary>
        /// Checks whether the scene model is selected. Selected scene models will be drawn in a different color
        /// </summary>
        public bool IsSelected
        {
            get; set;
        }


        #endregion


        /// <summary>
        /// True when the canvas point lies within tolerance of any segment of the polyline. Fewer
        /// than two points give no segments, so the result is false.
        /// </summary>
        protected bool HitTestWithPoint(Point point, IList<Point3D> pointList, double tolerance)
        {
            // Dimensions are read once so every segment is projected against the same device size.
            var deviceDimensions = Scene.RenderDevice.CurrentDimensions;

            // lambda is only required as an out target here; its values are overwritten and never
            // read.
            double lambda;
            for (var i = 0; i < pointList.Count - 1; i++)
            {
                var p0 = Scene.RenderDevice.WorldToCanvasPixel(Scene.PatientToProjection(pointList[i]), deviceDimensions, out lambda);
                var p1 = Scene.RenderDevice.WorldToCanvasPixel(Scene.PatientToProjection(pointList[i + 1]), deviceDimensions, out lambda);

                var distance = DistanceComputation.PointLineSegment2D(point, p0, p1, out lambda);
                if (distance < tolerance)
                {
                    return true;
                }

            }
            return false;
        }
    }
}
