using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.Domain.Core;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Visualization.DX;
using Matrix3D = System.Windows.Media.Media3D.Matrix3D;
using Point3D = System.Windows.Media.Media3D.Point3D;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Scene model that represents a 3d object.
    /// </summary>
    public class SceneModelMesh : SceneModel<Scene>, ISceneModelMesh<ITriangleMeshCli>, IXrayable
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SceneModelMesh"/> class.
        /// </summary>
        /// <param name="config">The configuration object that defines what render and interactions classes to use.</param>
        /// <param name="model">The model.</param>
        /// <param name="texture">The texture.</param>
        public SceneModelMesh(SceneModelConfig<Scene> config, GeometricModel<ITriangleMeshCli> model, BitmapSource texture) : base(config)
        {
            // If any assignment throws, the partly built instance is disposed before the exception
            // is rethrown, so the base class never keeps a half-initialized model.
            try
            {
                m_Texture = texture;
                m_Model = model;
                // A model without its own material falls back to a fresh RenderMaterial, so
                // CurrentRenderMaterial is never null after construction.
                if (model.Material != null)
                {
                    CurrentRenderMaterial = model.Material;
                }
                else
                {
                    CurrentRenderMaterial = new RenderMaterial();
                }
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SceneModelMesh"/> class.
        /// </summary>
        /// <param name="config">The configuration object that defines what render and interactions classes to use.</param>
        /// <param name="model">The model.</param>
        public SceneModelMesh(SceneModelConfig<Scene> config, GeometricModel<ITriangleMeshCli> model) : base(config)
        {
            // Same as the textured constructor, with no texture; OnActivate then gives the
            // renderer a null texture.
            try
            {
                m_Texture = null;
                m_Model = model;
                if (model.Material != null)
                {
                    CurrentRenderMaterial = model.Material;
                }
                else
                {
                    CurrentRenderMaterial = new RenderMaterial();
                }
            }
            catch
            {
                Dispose();
                throw;
            }
        }
        #endregion

        #region ISceneModelMesh
        /// <summary>
        /// Transformation Matrix.
        /// </summary>
        /// <value>
        /// The transformation <see cref="Matrix3D"/>.
        /// </value>
        public virtual Matrix3D Transform
        {
            get
            {
                // The final matrix is read fresh on every call, so later changes to the model's
                // transformation show up without any cache to refresh.
                return m_Model.CurrentTransform.GetFinalMatrix();
            }
        }

        /// <summary>
        /// Access to the Mesh.
        /// </summary>
        /// <value>
        /// The <see cref="ITriangleMeshCli"/>.
        /// </value>
        public virtual ITriangleMeshCli Mesh
        {
            get
            {
                return m_Model.Data;
            }
        }

        /// <summary>
        /// Currents the RenderMaterial.
        /// </summary>
        /// <value>
        /// The current <see cref="RenderMaterial"/>.
        /// </value>
        public virtual RenderMaterial CurrentRenderMaterial { get; set; }

        /// <summary>
        /// Gets the texture state indicating whether texturing is enabled.
        /// </summary>
        /// <value>
        /// The <see cref="RenderModes3D.Cull"/> state.
        /// </value>
        public RenderModes3D.Cull DisableTextureing { get; set; }

        #endregion //ISceneModelMesh

        #region IXrayable
        /// <summary>
        /// Moves the object to the target point.
        /// </summary>
        /// <param name="targetPoint">The target point.</param>
        public virtual void MoveTo(Point3D targetPoint)
        {
            // Matrix3D is a struct, so this is a copy; editing it alone would not move the model.
            var matrixTmp = m_Model.CurrentTransform.Matrix;

            // Only the translation part is replaced; rotation and scale in the matrix stay as they
            // were.
            matrixTmp.OffsetX = targetPoint.X;
            matrixTmp.OffsetY = targetPoint.Y;
            matrixTmp.OffsetZ = targetPoint.Z;
            // Writing the edited copy back is what moves the model.
            m_Model.CurrentTransform.Matrix = matrixTmp;
        }

        /// <summary>
        /// Gets a reference point for this instance.
        /// </summary>
        /// <value>
        /// A <see cref="Point3D"/> reference that is transformed with <see cref="Transform"/>.
        /// </value>
        public virtual Point3D ReferencePoint
        {
            get
            {
                // The reference point is the model's local origin placed in world space, e.g. a
                // pure translation by (10, 0, 5) gives (10, 0, 5).
                var origin = new Point3D(0,0,0);
                var transformationMatrix = m_Model.CurrentTransform.GetFinalMatrix();
                return transformationMatrix.Transform(origin);
            }
        }

        /// <summary>
        /// Determines the hit test.
        /// </summary>
        /// <param name="point">The point on the canvas.</param>
        /// <param name="tolerance">The tolerance.</param>
        /// <returns>
        ///   <c>true</c> if the hit is detected<c> otherwise</c>, <c>false</c>.
        /// </returns>
        public virtual bool HitTest(Point point, double tolerance)
        {
            var ray = Scene.GetRayFromCanvasPixel(point);

            var transformationMatrix = m_Model.CurrentTransform.GetFinalMatrix();
            // The ray is brought into object space with the inverse, so the mesh's untransformed
            // extents and triangles can be tested directly.
            transformationMatrix.Invert();
            var rayInObjectCoords = Ray.Transform(ray, transformationMatrix);
            var trimesh = m_Model.Data;
            var max = trimesh.ExtendsMax;
            var min = trimesh.ExtendsMin;
            // The bounding box test is a cheap early reject before the per-triangle test.
            var intersectionT = Intersectiond.RayAABox(rayInObjectCoords, min, max, null);
            // Only a positive parameter counts as a hit on the box; zero and negative values are
            // treated as a miss.
            if (intersectionT > 0)
            {
                // IntersectionByRay returns -1 when no triangle is hit.
                if (trimesh.IntersectionByRay(rayInObjectCoords) == -1)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Executes the Xray action on this instance.
        /// </summary>
        /// <param name="point">The point on the canvas.</param>
        public virtual void DoXray(Point point)
        {
            // The first renderer is taken to be the RendererMesh added in OnActivate, so this
            // works only after activation.
            var renderer = m_Renderers[0] as RendererMesh;
            // The point is stored as the raw canvas point, the same point the renderer gets.
            m_currentPoint = point;
            renderer.DoXRay(point, (float)m_radius);
        }

        /// <summary>
        /// Gets or sets the radius of the Xray hole.
        /// </summary>
        /// <value>
        /// The Xray <see cref="Radius"/>.
        /// </value>
        public virtual double Radius
        {
            get
            {
                return m_radius;
            }
            set
            {
                // Setting the radius redraws the lens at once, using the last stored cursor point.
                m_radius = value;
                DoXray(m_currentPoint);
            }
        }

        /// <summary>
        /// Gets or sets the opacy.
        /// </summary>
        /// <value>
        /// The <see cref="Opacity"/>.
        /// </value>
        public virtual double Opacity
        {
            get
            {
                return m_opacity;
            }
            set
            {
                m_opacity = value;
            }
        }
        #endregion

        /// <summary>
        /// <see cref="SceneModelBase.OnActivate"/>
        /// </summary>
        protected override void OnActivate()
        {
            // Freezing makes the bitmap read-only and usable across threads before the renderer
            // takes it.
            m_Texture?.Freeze();

            // This renderer must be added first, because DoXray and OnBeforeRendering reach it as
            // m_Renderers[0].
            var meshRenderer = new RendererMesh(RendererPriority, Scene, this, m_Texture);
            AddRenderer(meshRenderer);            
            // The x-ray interactor that follows the mouse is added only when interaction is
            // enabled.
            if (EnableInteracting)
            {
                var xRay = new InteractorXray(InteractorPriority, Scene, this);
                AddInteractor(xRay);
            }
        }

        /// <summary>
        /// Called when the scene model is about to render and scene state is set correctly in order to add irraggiator type effects.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnBeginRendering(object sender, EventArgs e)
        {
            // The culling state is copied to the renderer before each frame, so the renderer reads
            // the model's current value.
            var renderer = m_Renderers[0] as RendererMesh;
            renderer.DisableTextureing = DisableTextureing;
        }

        #region Fields

        /// <summary>
        /// The geometric model that belongs to this object
        /// </summary>
        protected GeometricModel<ITriangleMeshCli> m_Model;

        /// <summary>
        /// The texture, it should be protected but need still have a access
        /// for the collab code of texture measurement code
        /// </summary>
        protected BitmapSource m_Texture;

        /// <summary>
        /// The current point of the cursor
        /// </summary>
        protected Point m_currentPoint;

        /// <summary>
        /// The radius of the xray hole.
        /// </summary>
        protected double m_radius;

        /// <summary>
        /// The opacity of the model.
        /// </summary>
        protected double m_opacity;
        #endregion
    }
}
