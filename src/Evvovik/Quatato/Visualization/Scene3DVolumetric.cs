namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// A 3D scene that draws through a volumetric renderer group: its scene objects, surfaces, the volume and
    /// the overlays, in that order. Scene models go to the scene objects group unless they choose another one.
    /// </summary>
    public class Scene3DVolumetric : Scene3D
    {
        protected RendererGroup3DVolumetric m_RendererGroup;
        private bool m_GroupReleased;

        public Scene3DVolumetric()
            : this(null)
        {
        }

        /// <summary>
        /// Takes the given renderer group (a group made without a scene is fine), or makes a plain volumetric one,
        /// and adds it to the scene's rendering.
        /// </summary>
        protected Scene3DVolumetric(RendererGroup3DVolumetric rendererGroup)
        {
            m_RendererGroup = rendererGroup ?? new RendererGroup3DVolumetric(new PriorityInfo(0.0), this);
            Rendering.AddRenderer(m_RendererGroup);
        }

        public RendererGroup3DVolumetric RendererGroup
        {
            get { return m_RendererGroup; }
        }

        public override RendererGroupList DefaultRenderTargetGroup
        {
            get { return m_RendererGroup.SceneObjectsRendererGroup; }
        }

        /// <summary>
        /// Takes the renderer group out of the rendering and disposes it (managed part only when disposing).
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            m_GroupReleased = true;
            if (disposing && m_RendererGroup != null)
            {
                Rendering.RemoveRenderer(m_RendererGroup);
                m_RendererGroup.Dispose();
            }
        }

        protected override void OnDisposeManaged()
        {
            Dispose(true);
            base.OnDisposeManaged();
        }

        protected override void OnDisposeUnmanaged()
        {
            if (!m_GroupReleased)
            {
                Dispose(false);
            }

            base.OnDisposeUnmanaged();
        }
    }
}
