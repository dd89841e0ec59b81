using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Evvovik.Quatato.Domain;

// ReSharper disable once CheckNamespace
namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Common renderer to render groups in 2d and 3d MPC.
    /// </summary>
    public class RendererGroupSurface3DVolumetric : RendererGroupList<Scene3DVolumetric>
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="RendererGroupSurface3DVolumetric" /> class.
        /// </summary>
        /// <param name="priority">The priority.</param>
        /// <param name="scene">The scene.</param>
        public RendererGroupSurface3DVolumetric(PriorityInfo priority, Scene3DVolumetric scene) : base(priority, scene)
        {
            try
            {
                m_MeshRenderers = new RendererGroupList<Scene3DVolumetric>(priority, scene);
                // The group blends by source alpha, so translucent surfaces mix with what is
                // already drawn behind them.
                RenderModes = new RenderModes3D { AlphaBlendEnable = true, SrcBlend = RenderModes3D.BlendFunc.SrcAlpha, DstBlend = RenderModes3D.BlendFunc.InvSrcAlpha };
            }
            catch
            {
                Dispose();
                throw;
            }
        }
        #endregion

        #region RendererGroup2D3DMPC Implementation

        private void ReleaseAll()
        {
            // Disposing the inner list is what frees the mesh renderers this group holds.
            m_MeshRenderers?.Dispose();
        }

        #endregion

        #region IEngineRenderer MembersExcept (isDirty and renderers)

        /// <summary>
        /// <see cref="RendererGroupList{TScene}.Initialize"/>
        /// </summary>
        public override void Initialize()
        {
            m_MeshRenderers.Initialize();
        }

        /// <summary>
        /// <see cref="RendererGroupList{TScene}.Render"/>
        /// </summary>
        public override void Render()
        {
            // The group's render modes are pushed onto every child that supports them before each
            // draw, overwriting any modes set on the child.
            foreach (var item in m_MeshRenderers.Renderers)
            {
                var renderModes = item as IRenderModes;
                if (renderModes != null)
                {
                    // Children share this one RenderModes object rather than copies, so later
                    // changes to it reach all of them.
                    renderModes.RenderModes = RenderModes;
                }
            }
            m_MeshRenderers.Render();
        }

        /// <summary>
        /// <see cref="RendererGroupList{TScene}.Finish"/>
        /// </summary>
        public override void Finish()
        {
            m_MeshRenderers.Finish();
        }
        #endregion

        #region IEngineRenderer Members
        /// <summary>
        /// <see cref="RendererGroupList{TScene}.RenderDevice"/>
        /// </summary>
        public override IRenderDevice RenderDevice
        {
            // The device is passed to the inner list, which holds the actual renderers.
            set
            {
                m_MeshRenderers.RenderDevice = value;
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the renderers.
        /// </summary>
        /// <value>
        /// The renderers.
        /// </value>
        public override IEnumerable<RendererBase> Renderers => m_MeshRenderers.Renderers;

        /// <summary>
        /// Gets a reference to the mesh renderer group.
        /// </summary>
        /// <value>
        /// The mesh renderers.
        /// </value>
        public RendererGroupList<Scene3DVolumetric> MeshRenderers
        {
            get { return m_MeshRenderers; }
        }

        /// <summary>
        /// Gets or sets the <see cref="RenderModes3D"/>.
        /// </summary>
        /// <value>
        /// The render mode <see cref="RenderModes3D"/>.
        /// </value>
        public RenderModes3D RenderModes { get; set; }

        /// <summary>
        /// Set elementary rendering modes
        /// </summary>
        public void SetDefaultRenderMode()
        {
            // Resetting to defaults clears the blend settings, so alpha blending is switched back
            // on right after.
            RenderModes.SetDefaults();
            RenderModes.AlphaBlendEnable = true;
            RenderModes.SrcBlend = RenderModes3D.BlendFunc.SrcAlpha;
            RenderModes.DstBlend = RenderModes3D.BlendFunc.InvSrcAlpha;
        }
        #endregion
        #region Fields

        private readonly RendererGroupList<Scene3DVolumetric> m_MeshRenderers;

        #endregion
        #region IDispose Members

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        /// <param name="disposing"><c>True</c> if called by C# dispose. <c>False</c>
        ///                         called by the finalizer.</param>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The finalizer path does not touch the inner list, as it is a managed object that may
            // already be finalized.
            if (disposing)
            {
                try
                {
                    ReleaseAll();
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
        #endregion IDispose
    }
}
