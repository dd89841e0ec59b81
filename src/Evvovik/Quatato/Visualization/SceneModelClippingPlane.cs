/*
 * A 3D scene model that draws the clipping plane's polygon with a pen outline and lets the user
 * pick it and move it. OnActivate adds a RendererFilledPolygon fed by two callbacks:
 * GetGeometricModel, which yields null while the polygon is empty or hidden, and
 * GetHighlightedPenSource. It also adds an InteractorClippingPlane bound to this model. HitTest
 * sets IsHighlighted, which switches the outline to the wider highlight pen, and MoveTo sets the
 * model's translation from the scene's clipping plane point.
 */
using System;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.CppCliLib;
using Pen = Evvovik.Quatato.Utilities.Pen;

namespace Evvovik.Quatato.Visualization
{
    public class SceneModelClippingPlane : SceneModel<Scene3DVolumetric>, IMovable
    {
        Point3D _referencePoint;
        bool _isVisisble;
        bool _isHighlighted;
        private MaterialGroup _material;
        private GeometricModel<PolygonCliFloat> _geometricModel;
        private Pen _normalPen;
        private Pen _hightlightedPen;

        // Constructors

        public SceneModelClippingPlane(SceneModelConfig<Scene3DVolumetric> config)
            : base(config)
        {
            try
            {
                TargetRendererGroup = (RendererGroupList)Scene.RendererGroup.SurfaceRendererGroup.MeshRenderers;
                // The face material has alpha 0, so the polygon's fill is fully transparent.
                var transparent = new DiffuseMaterial(new SolidColorBrush(Color.FromArgb(0x00, 0xFF, 0xFF, 0x00)));
                _material = new MaterialGroup();
                _material.Children.Add(transparent);
                _geometricModel = new GeometricModel<PolygonCliFloat>();
                // The model starts with an empty polygon, which GetGeometricModel treats as
                // nothing to draw until Polygon is set.
                _geometricModel.Data = new PolygonCliFloat();
                _geometricModel.Material = RenderMaterial.FromWpfMaterialGroup(_material);
                _normalPen = new Pen(Colors.Red, DashStyles.Solid, 2);
                _hightlightedPen = new Pen(Colors.OrangeRed, DashStyles.Solid, 4);

                IsVisible = true;
                IsHighlighted = false;
            }
            catch (Exception)
            {
                base.Dispose(true);
                throw;
            }
        }

        public PolygonCliFloat Polygon
        {
            set
            {
                // Extents are computed before the polygon is stored because HitTest's box test
                // reads ExtendsMin and ExtendsMax; the first vertex becomes the reference point.
                value.ComputeExtends();
                _geometricModel.Data = value;
                Point3D p = value.GetVertex(0);
                ReferencePoint = p;
            }
        }

        public virtual Boolean HitTest(System.Windows.Point point, double tolerance)
        {
            // The highlight is cleared first, so a miss or a hidden plane leaves it off.
            IsHighlighted = false;

            if (!IsVisible)
                return false;

            Ray ray = Scene.GetRayFromCanvasPixel(point);

            // The canvas ray is moved into the model's local space with the inverted model matrix,
            // so it can be tested against the untransformed polygon and its bounds.
            Matrix3D mat = _geometricModel.CurrentTransform.GetFinalMatrix();
            mat.Invert();
            Ray rayTrans = Ray.Transform(ray, mat);

            PolygonCliFloat poly = _geometricModel.Data;

            Point3D maxBounds = poly.ExtendsMax;
            Point3D minBounds = poly.ExtendsMin;


            // The bounding-box test runs first, and only a box hit runs the exact polygon
            // intersection, where -1 means no hit.
            if (Intersectiond.RayAABox(rayTrans, minBounds, maxBounds, null) > 0)
            {
                var retHit = poly.IntersectionByRay(rayTrans);
                IsHighlighted = retHit != -1 ? true : false;
            }
            return IsHighlighted;
        }

        public virtual Boolean CanMoveTo(Point3D targetPoint)
        {
            return true;
        }

        public virtual void MoveTo(Point3D targetPoint)
        {
            // The new offset comes from the scene clipping plane's point P rather than from
            // targetPoint; only the translation entries of the model matrix change, and the rest
            // are kept.
            OrientedPlane clippingPlane = this.Scene.ClippingPlane;
            Point3D pointPlane = clippingPlane.P;

            Matrix3D matModel = _geometricModel.CurrentTransform.Matrix;
            matModel.OffsetX = pointPlane.X;
            matModel.OffsetY = pointPlane.Y;
            matModel.OffsetZ = pointPlane.Z;

            _geometricModel.CurrentTransform.Matrix = matModel;

        }

        public virtual Point3D ReferencePoint
        {
            get { return _referencePoint; }
            set { _referencePoint = value; }
        }

        public Boolean IsVisible
        {
            get { return _isVisisble; }
            set { _isVisisble = value; }
        }

        public Boolean IsHighlighted
        {
            get { return _isHighlighted; }
            set { _isHighlighted = value; }
        }

        // Methods

        protected override void OnActivate()
        {
            Func<GeometricModel<PolygonCliFloat>> getGMFunc = GetGeometricModel;
            Func<Evvovik.Quatato.Utilities.Pen> getPenSourceFunc = GetHighlightedPenSource;
            AddRenderer(new RendererFilledPolygon(Priorities.Renderers[typeof(SceneModelClippingPlane)],
                    Scene, getGMFunc, getPenSourceFunc));
            AddInteractor(new InteractorClippingPlane(Priorities.Interactors[typeof(SceneModelClippingPlane)], (Scene3D)Scene,
                this));
        }

        /// <summary>
        /// The model is returned only when it has vertices and is visible; otherwise the result is
        /// null.
        /// </summary>
        private GeometricModel<PolygonCliFloat> GetGeometricModel()
        {
            if (_geometricModel.Data.GetNumVertices() != 0 && IsVisible)
            {
                return _geometricModel;
            }
            return null;
        }

        /// <summary>
        /// The normal pen is solid red at width 2; the highlighted pen is orange-red at width 4.
        /// </summary>
        private Pen GetHighlightedPenSource()
        {
            if (IsHighlighted)
            {
                return _hightlightedPen;
            }
            return _normalPen;
        }

    }
}
