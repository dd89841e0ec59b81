/*
 * A 3D surface-scan model that hands its drawing to an inner SceneModelMesh built from the mesh
 * supplier's model and texture. The material, texturing mode, opacity and radius properties all
 * pass through to that inner model. Activation sets SurfaceEnabled on the volume rendering
 * settings, when they are set, and activates the inner model; deactivation reverses both.
 * Disposing with true disposes the inner model before the base.
 */
using System;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using System.Windows.Media;



namespace Evvovik.Quatato.Visualization 
{
	public class SceneModelTexturedSurfaceScan3D : SceneModel<Scene3DVolumetric>
	{
	    // Fields

	    private VolumeRenderingVisSettings m_VolumeRenderingSettings;
        private SceneModelMesh m_SceneModelSurfaceMesh;
        private Mesh m_MeshSurface;
        private double m_Radius;

        // Constructors

        public SceneModelTexturedSurfaceScan3D(SceneModelConfig<Scene3DVolumetric> config, Mesh meshSurface)
            : base(config)
        {
            try
            {
                // The inner model shares this model's scene and must exist before
                // CurrentRenderMaterial is used below, because that property reads through it.
                m_SceneModelSurfaceMesh = new SceneModelMesh(
                    new SceneModelConfig<Scene>(Scene), meshSurface.MeshSupplier.Model,
                    meshSurface.MeshSupplier.Texture);
                m_MeshSurface = meshSurface;

                // Diffuse is opaque white, and ambient is a light tint with channels E0, C8, C8.
                var tmpColor = Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF);
                CurrentRenderMaterial.Diffuse = tmpColor;

                tmpColor = Color.FromArgb(0xFF, 0xE0, 0xC8, 0xC8);
                CurrentRenderMaterial.Ambient = tmpColor;

                // This model targets the surface renderer group, while the inner mesh goes into
                // that group's mesh renderers.
                TargetRendererGroup = (RendererGroupList)Scene.RendererGroup.SurfaceRendererGroup;
                m_SceneModelSurfaceMesh.TargetRendererGroup = (RendererGroupList)Scene.RendererGroup.SurfaceRendererGroup.MeshRenderers;

                
            }
            catch (Exception)
            {

                base.Dispose(true);
                throw;
            }
        }


        private void ExecuteDispose()
        {
            // The null check and the later reset make a second call do nothing.
            if (m_SceneModelSurfaceMesh != null)
            {
                m_SceneModelSurfaceMesh.Dispose();
            }
            m_SceneModelSurfaceMesh = null;
        }


		// Properties

        public RenderMaterial CurrentRenderMaterial
        {
            get { return m_SceneModelSurfaceMesh.CurrentRenderMaterial; }
            set { m_SceneModelSurfaceMesh.CurrentRenderMaterial = value; }
        }

	    /// <summary>
	    /// Passes a RenderModes3D.Cull value straight through to and from the inner model.
	    /// </summary>
	    public RenderModes3D.Cull DisableTextureing
        {
            set { m_SceneModelSurfaceMesh.DisableTextureing = value; }
            get { return m_SceneModelSurfaceMesh.DisableTextureing; }
        }

		public VolumeRenderingVisSettings VolumeRenderingSettings
		{
			get { return m_VolumeRenderingSettings; }
			set { m_VolumeRenderingSettings = value; }
		}
        
		public virtual double Opacity
		{
			get { return m_SceneModelSurfaceMesh.Opacity; }
			set { m_SceneModelSurfaceMesh.Opacity = value; }
		}

        public virtual double Radius
        {
            get { return m_SceneModelSurfaceMesh.Radius; }
            set { m_SceneModelSurfaceMesh.Radius = value; }
        }
		// Methods

		/// <summary>
		/// The counterpart of OnDeactivate: switches the surface flag of the settings on (when they are set) and
		/// activates the inner mesh model that draws the surface.
		/// </summary>
		protected override void OnActivate()
		{
		    if (m_VolumeRenderingSettings != null)
		    {
                m_VolumeRenderingSettings.SurfaceEnabled = true;
            }
			m_SceneModelSurfaceMesh.Activate();
		}

		/// <summary>
		/// Mirrors OnActivate: the surface flag is cleared, when the settings are set, and the
		/// inner model is deactivated.
		/// </summary>
		protected override void OnDeactivate() 
		{
		    if (m_VolumeRenderingSettings != null)
		    {
                m_VolumeRenderingSettings.SurfaceEnabled = false;
            }
			m_SceneModelSurfaceMesh.Deactivate();
		}

        /// <summary>
        /// The finally block runs the base dispose even if disposing the inner model throws. With
        /// disposing false, only the base runs and the inner model is left alone.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                try
                {
                    ExecuteDispose();

                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

    }

}
