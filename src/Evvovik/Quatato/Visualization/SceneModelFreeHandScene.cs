/*
 * Freehand polylines given as patient-space points, drawn by a polyline renderer in either a 2D or
 * a 3D scene. The renderer gets GetPoints as a callback, which projects each point into projection
 * space or returns null while the model is hidden.
 */
using Evvovik.Quatato.Utilities;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Collections.Generic;
using System.Windows.Media;
using System.Linq;
using Pen = Evvovik.Quatato.Utilities.Pen;

namespace Evvovik.Quatato.Visualization
{
    public abstract class SceneModelFreeHand<TScene> : SceneModelLineBase<TScene> where TScene : Scene
    {
        protected SceneModelFreeHand(SceneModelConfig<TScene> config, Pen linePen) : base(config, linePen)
        {
        }

        #region public properties

        public IList<Point3D> Points
        {
            get; set;
        }

        #endregion

        protected Point3D[] GetPoints()
        {
            if (!IsVisible)
                return null;
            // Projects the current Points on each call, so replacing Points takes effect at the
            // next call.
            return Points.Select(p => Scene.PatientToProjection(p)).ToArray();
        }

    }

    public class SceneModelFreeHandScene2D : SceneModelFreeHand<Scene2D>
    {
        public SceneModelFreeHandScene2D(SceneModelConfig<Scene2D> config, IList<Point3D> points, Pen linePen) : base(config, linePen)
        {
            Points = points;
            IsVisible = true;
        }

        protected override void OnActivate()
        {
            // Keyed by this fixed type, unlike the 3D model, so subclasses use this class's
            // renderer priority.
            AddRenderer(new RendererPolyLine<Scene2D>(Priorities.Renderers[typeof(SceneModelFreeHandScene2D)], GetPoints, this));
        }

    }

    public class SceneModelFreeHand3D : SceneModelFreeHand<Scene3D>
    {
        public SceneModelFreeHand3D(SceneModelConfig<Scene3D> config, IList<Point3D> points, Pen linePen) : base(config, linePen)
        {
            IsVisible = true;
            Points = points;
        }

        protected override void OnActivate()
        {
            AddRenderer(new RendererPolyLine<Scene3D>(Priorities.Renderers[GetType()], GetPoints, this));
        }

    }
}
