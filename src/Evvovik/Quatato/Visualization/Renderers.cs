/*
 * Holds renderer classes that draw one kind of scene element through the scene's render device
 * engine. On each Render call, each renderer reads its current data from a delegate or scene model
 * and keeps no copy of the geometry, so changes show on the next frame. Some renderers map patient
 * positions to projection or framebuffer space before drawing, and others pass points through as
 * given. Most line renderers scale their pen with the scene's VisualElementScaling through
 * ToRenderingPen.
 */
namespace Evvovik.Quatato.Visualization
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Media3D;
    using Evvovik.Quatato.Domain;
    using Evvovik.Quatato.Utilities;
    using Pen = Evvovik.Quatato.Utilities.Pen;

    public class Renderer2DImage : Renderer<Scene>
    {
        #region Fields

        /// <summary>
        /// The texture belongs to the current render device. It is created in
        /// OnRenderDeviceChanged, and each Render call writes into it.
        /// </summary>
        Texture2D m_Texture;
        readonly ISceneModelOrientedImageFromProjection m_SceneModel;

        #endregion

        public Renderer2DImage(PriorityInfo priority, ISceneModelOrientedImageFromProjection sceneModel)
            : base(priority, sceneModel.SceneBase)
        {
            m_SceneModel = sceneModel;
        }

        #region Methods

        public override void OnRenderDeviceChanged()
        {
            // A fresh texture is taken from the new device's engine before the base handling runs.
            m_Texture = MyScene.RenderDevice.Engine.CreateTexture2D();
            base.OnRenderDeviceChanged();
        }

        public override void Render()
        {
            var data = m_SceneModel.GetImage();

            if (data == null)
                return;

            if (data.Width <= 0 && data.Height <= 0)
                return;

            var rect = m_SceneModel.RenderRectangle;
            // The image and the scene model's transfer function are uploaded on every Render call,
            // so a change to either shows on the next frame.
            m_Texture.SetData(data, m_SceneModel.TransferFunction);
            MyScene.RenderDevice.Engine.RenderTexture2D(m_Texture, rect.P, rect.U, rect.V);
        }

        #endregion
    }
    public class RendererCircle : Renderer<Scene>
    {
        #region Fields

        readonly IPosition3D m_PointSource;

        #endregion

        #region Properties

        public Func<Pen> Pen { get; private set; }

        #endregion 

        public RendererCircle(PriorityInfo priority, Scene scene, IPosition3D pointSource, Func<Pen> penSource) :
            base(priority, scene)
        {
            Pen = penSource;

            m_PointSource = pointSource;
            if (pointSource == null)
                throw new ArgumentNullException("pointSource");
            if (penSource == null)
                throw new ArgumentNullException("penSource");
        }

        #region Methods

        public override void Render()
        {
            // The position and the pen are used as given, with no projection mapping and no
            // thickness scaling. The pen delegate is called again on every frame.
            MyScene.RenderDevice.Engine.RenderFilledCircle(m_PointSource.Position, Pen());
        }

        #endregion
    }
    public class RendererFilledPolygon : Renderer<Scene>, IRenderModes
    {
        #region Fields

        readonly Func<GeometricModel<VelnoLin.Tools.CppCliLib.PolygonCliFloat>> _polygonSource;
        readonly Func<Pen> _penSource;

        #endregion

        public RendererFilledPolygon(PriorityInfo priority, Scene scene, Func<GeometricModel<VelnoLin.Tools.CppCliLib.PolygonCliFloat>> polygonSource,
            Func<Pen> penSource) :
            base(priority, scene)
        {
            _polygonSource = polygonSource;
            _penSource = penSource;

            // Setup default rendering parameters for alpha blending
            RenderModes = new RenderModes3D
            {
                AlphaBlendEnable = true,
                SrcBlend = RenderModes3D.BlendFunc.SrcAlpha,
                DstBlend = RenderModes3D.BlendFunc.InvSrcAlpha
            };
        }

        #region Properties and Fields

        /// <summary>
        /// The property is settable, so callers can replace the alpha blending set up in the
        /// constructor.
        /// </summary>
        public RenderModes3D RenderModes { get; set; }

        #endregion Properties

        public override void Render()
        {
            // The fill uses the material's diffuse color. The outline that follows uses the pen
            // from the delegate, without thickness scaling.
            GeometricModel<VelnoLin.Tools.CppCliLib.PolygonCliFloat> polygon = _polygonSource();

            if (polygon == null) return;
            MyScene.RenderDevice.Engine.RenderPolygon(polygon.Data,
                 new Pen(new ArgbColor(polygon.Material.Diffuse)),
                polygon.CurrentTransform.Matrix, RenderModes);

            var numVertices = polygon.Data.GetNumVertices();
            // The array has one extra slot so the strip can close on its first vertex: three
            // vertices give four points, v0 v1 v2 v0.
            var selectionPoints = new Point3D[numVertices + 1];

            // The outline vertices are transformed with GetFinalMatrix, while the fill is drawn
            // with CurrentTransform.Matrix.
            for (int i = 0; i < numVertices; i++)
                selectionPoints[i] = polygon.CurrentTransform.GetFinalMatrix().Transform(polygon.Data.GetVertex(i));

            selectionPoints[numVertices] = selectionPoints[0];

            MyScene.RenderDevice.Engine.RenderLines(selectionPoints, LineRenderMode.LineStrip, _penSource());
        }
    }
    public class RendererLines : Renderer<Scene>
    {
        #region Fields

        readonly Func<Pen> _penSource;
        readonly Func<IList<Point3D>> _pointSource;
        readonly LineRenderMode _lineRenderMode = LineRenderMode.LineList;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// renders a line (either only start and end or with arbitrary amount of connected nodes).
        /// </summary>
        public RendererLines(PriorityInfo priority, Scene scene, Func<IList<Point3D>> pointSource, LineRenderMode lineRenderMode, Func<Pen> penSource)
            :
                base(priority, scene)
        {
            if (pointSource == null)
                throw new ArgumentNullException("pointSource");
            if (penSource == null)
                throw new ArgumentNullException("penSource");
            _lineRenderMode = lineRenderMode;
            _penSource = penSource;
            _pointSource = pointSource;
        } 
        #endregion Constructors

        #region Methods

        public override void Render()
        {
            var points = _pointSource();
            if (points == null)
                return;

            // Drawing needs at least two points, so a list of zero or one point draws nothing.
            if (points.Count <= 1) { return; }

            // Each point is mapped from patient to projection space. The pen is scaled first:
            // thickness 2 at scaling 1.5 draws at 3.
            MyScene.RenderDevice.Engine.RenderLines(_pointSource().Select(p => MyScene.PatientToProjection(p)).ToList(), _lineRenderMode, _penSource().ToRenderingPen(MyScene.VisualElementScaling));
        }
        #endregion Methods
    }

    /// <summary>
    /// Draws a connected line through points already in projection space, with the line model's pen
    /// (its selection pen while selected). A null or one-point list draws nothing.
    /// </summary>
    public class RendererPolyLine<TScene> : Renderer<TScene> where TScene : Scene
    {
        readonly Func<Point3D[]> _pointSource;
        readonly SceneModelLineBase<TScene> _sceneModel;

        /// <summary>
        /// The base constructor reads sceneModel.Scene, so a null scene model throws before the
        /// pointSource check runs.
        /// </summary>
        public RendererPolyLine(PriorityInfo priority, Func<Point3D[]> pointSource, SceneModelLineBase<TScene> sceneModel)
            : base(priority, sceneModel.Scene)
        {
            if (pointSource == null)
                throw new ArgumentNullException("pointSource");
            _pointSource = pointSource;
            _sceneModel = sceneModel;
        }

        public override void Render()
        {
            var points = _pointSource();
            if (points == null || points.Length <= 1)
                return;

            // The pen is chosen on every frame, so toggling IsSelected changes the drawing on the
            // next Render.
            var pen = _sceneModel.IsSelected ? _sceneModel.SelectionLinePen : _sceneModel.LinePen;
            MyScene.RenderDevice.Engine.RenderLines(points, LineRenderMode.LineStrip, pen.ToRenderingPen(MyScene.VisualElementScaling));
        }
    }

    /// <summary>
    /// TLine is not constrained. Only Line3D and Line2D items are collected, and any other item is
    /// skipped.
    /// </summary>
    public class RendererLinesGeneric<TLine> : Renderer<Scene>
    {
        #region Fields

        readonly ISceneModelLines<Scene, TLine> _sceneModel;

        #endregion Fields

        public RendererLinesGeneric(PriorityInfo priority, ISceneModelLines<Scene, TLine> sceneModel)
            :
                base(priority, sceneModel.Scene)
        {
            _sceneModel = sceneModel;
        }

        #region Methods

        public override void Render()
        {
            var lines2D = new List<Point>();
            var lines3D = new List<Point3D>();

            // Each line adds its start and end point, so in LineList mode every pair becomes one
            // segment. A null result from GetLines throws here.
            foreach (var line in _sceneModel.GetLines())
            {

                if (line is Line3D)
                {
                    var line3D = line as Line3D;
                    lines3D.Add(line3D.Start);
                    lines3D.Add(line3D.End);
                }

                if (line is Line2D)
                {
                    var line3D = line as Line2D;
                    lines2D.Add(line3D.Start);
                    lines2D.Add(line3D.End);
                }
            }

            // Both lists use the same scaled pen and line mode. They are drawn in separate calls
            // because the 2D and 3D lists hold different point types.
            var pen = _sceneModel.LinePen.ToRenderingPen(MyScene.VisualElementScaling);
            if (lines2D.Any())
            {
                m_Device.Engine.RenderLines(lines2D, _sceneModel.LineRenderMode, pen);
            }

            if (lines3D.Any())
            {
                m_Device.Engine.RenderLines(lines3D, _sceneModel.LineRenderMode, pen);
            }

        }
        #endregion Methods
    }
    public class RendererQuadrangle : Renderer<Scene>
    {
        #region Fields

        readonly IPosition3D m_PointSource;

        #endregion Fields

        #region Properties
        public Func<Pen> Pen { get; private set; }

        #endregion Properties

        public RendererQuadrangle(PriorityInfo priority, Scene scene, IPosition3D pointSource, Func<Pen> penSource)
            :
                base(priority, scene)
        {
            m_PointSource = pointSource;
            Pen = penSource;


            if (pointSource == null)
                throw new ArgumentNullException("pointSource");
            if (penSource == null)
                throw new ArgumentNullException("penSource");
        }

        #region Methods

        public override void Render()
        {
            // The position is mapped to projection space, then its depth is set to 0.5 whatever
            // the source depth is.
            var p = MyScene.PatientToProjection(m_PointSource.Position);
            p.Z = 0.5;
            MyScene.RenderDevice.Engine.RenderFilledQuadrangle(p, Pen());
        }


        #endregion Methods
    }
    public class RendererText : Renderer<Scene>
    {
        #region Fields

        readonly Func<Text3D> m_TextSource;
        readonly SceneModelAnchoredText _sceneModel;
        /// <summary>
        /// The constructor sets this to true, and nothing in the class changes it, so the shadow is
        /// always drawn.
        /// </summary>
        private bool _useShadow;
        #endregion Fields

        public RendererText(PriorityInfo priority, Scene scene, Func<Text3D> textSource, SceneModelAnchoredText sceneModel)
            :
                base(priority, scene)
        {
            m_TextSource = textSource;
            _sceneModel = sceneModel;
            _useShadow = true;
        }

        #region Methods

        public override void Render()
        {
            var text3D = m_TextSource();

            if (text3D == null)
                return;

            // Text is placed in framebuffer space, and its size grows with the scene's
            // VisualElementScaling.
            var pos = MyScene.PatientToFramebuffer(text3D.Position);
            var size = text3D.Size * MyScene.VisualElementScaling;

            // The rotation turns around the Z axis through the text position by the scene model's
            // RotationAngle, in degrees. The shadow copies reuse this same matrix.
            var rotation = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 0, 1), _sceneModel.RotationAngle), pos.X, pos.Y, 0);

            if (_useShadow)
            {
                // The shadow depth is ceil(size / 10), clamped to the range 1 to 4. Size 12 gives
                // 2 passes; each pass draws black copies offset by (i, 0) and (i, i). Size 50
                // gives 5, which is clamped to 4.
                int shadow = (int)Math.Min(4, Math.Max(1, Math.Ceiling(size / 10)));
                for (int i = 1; i < 1 + shadow; i++)
                {
                    m_Device.Engine.RenderText(text3D.Text, pos + new Vector(i, 0), text3D.Typeface, size, new ArgbColor(Colors.Black), rotation.Value);
                    m_Device.Engine.RenderText(text3D.Text, pos + new Vector(i, i), text3D.Typeface, size, new ArgbColor(Colors.Black), rotation.Value);
                }
            }

            // The colored text is drawn last so it sits on top of the black shadow copies.
            m_Device.Engine.RenderText(text3D.Text, pos, text3D.Typeface, size, text3D.Color, rotation.Value);
        }

        #endregion Methods
    }

}
