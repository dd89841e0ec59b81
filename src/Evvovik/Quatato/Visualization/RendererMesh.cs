using System;
using System.Runtime.ExceptionServices;
using System.Windows.Media.Imaging;
using VelnoLin.Infrastructure.Core.Weak;
using VelnoLin.Tools.CppCliLib;
using Evvovik.Quatato.Visualization.DX;
using log4net;

// ReSharper disable once CheckNamespace
namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// This object shows how to render a Direct3D Mesh object rendered through custom vertex buffers.
    /// This object is a player class, as it actually alters the state of the device.
    /// </summary>
    public unsafe partial class RendererMesh : Renderer<Scene>, IRenderModes
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RendererMesh"/> class.
        /// </summary>
        /// <param name="prio">The <see cref="PriorityInfo"/>.</param>
        /// <param name="scene">The scene.</param>
        /// <param name="sceneModel">The scene model.</param>
        /// <param name="texture">The texture.</param>
        public RendererMesh(PriorityInfo prio, Scene scene, ISceneModelMesh<ITriangleMeshCli> sceneModel, BitmapSource texture)
              : base(prio, scene)
        {
            // If Create throws, for example when the engine is not Direct3D, disposal releases the
            // event hooks and objects made so far before the exception goes on.
            try
            {
                m_Texture = texture;
                m_SceneModel = sceneModel;
                m_mesh = null;
                // The wireframe flag is read from configuration once, when the renderer is built.
                m_isWireframeRendering = PresentationConfiguration.IsWireframeRendering;
                Create();
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RendererMesh"/> class.
        /// </summary>
        /// <param name="prio">The <see cref="PriorityInfo"/>.</param>
        /// <param name="scene">The scene.</param>
        /// <param name="sceneModel">The scene model.</param>
        public RendererMesh(PriorityInfo prio, Scene scene, ISceneModelMesh<ITriangleMeshCli> sceneModel)
              : base(prio, scene)
        {
            // This constructor does not read the wireframe setting, so the flag keeps its default
            // of false.
            try
            {
                m_Texture = null;
                m_SceneModel = sceneModel;
                m_mesh = null;
                Create();
            }
            catch
            {
                Dispose();
                throw;
            }
        }
        #endregion

        #region IRenderModes

        /// <summary>
        /// Gets or sets the <see cref="RenderModes3D"/>.
        /// </summary>
        /// <value>
        /// The render mode <see cref="RenderModes3D"/>.
        /// </value>
        public virtual RenderModes3D RenderModes { get; set; }

        #endregion //IRenderModes

        /// <summary>
        /// Gets or sets the texture state indicating whether texturing is enabled.
        /// </summary>
        /// <value>
        /// The <see cref="RenderModes3D.Cull"/> state.
        /// </value>
        public RenderModes3D.Cull DisableTextureing { get; set; }

        /// <summary>
        /// Gets or sets the depth buffer.
        /// </summary>
        /// <value>
        /// The depth buffer <see cref="IDirect3DTexture9"/>.
        /// </value>
        public IDirect3DTexture9 DepthBuffer { get; set; }

        #region private methods
        /// <summary>
        /// Release all COM resources and unhook from device handlers.
        /// </summary>
        private void ReleaseAll()
        {
            // Unhooking comes before releasing, so no device reset callback reaches an effect that
            // is already disposed.
            RenderEngineDX.OnBeforeDeviceReset -= (EventHandler)m_OnBeforeDeviceResetHandler;
            RenderEngineDX.OnAfterDeviceReset -= (EventHandler)m_OnAfterDeviceResetHandler;
            ReleaseComObjects();
        }

        /// <summary>
        /// Release all COM resources that this instance is handling.
        /// </summary>
        private void ReleaseComObjects()
        {
            // Each reference is set to null after disposal, so calling this twice does no harm.
            m_mesh?.Dispose();
            m_mesh = null;
            m_DXTexture?.Dispose();
            m_DXTexture = null;
            m_Effect?.Dispose();
            m_Effect = null;
            m_pCurrentTechnique = null;
        }


        /// <summary>
        /// Creates this instance.
        /// </summary>
        protected virtual unsafe void Create()
        {
            // Weak handlers let the static engine events leave this renderer collectable if it is
            // never disposed.
            m_OnBeforeDeviceResetHandler = new WeakEventHandler(BeforeDeviceReset);
            m_OnAfterDeviceResetHandler = new WeakEventHandler(AfterDeviceReset);
            RenderEngineDX.OnBeforeDeviceReset += (EventHandler)m_OnBeforeDeviceResetHandler;
            RenderEngineDX.OnAfterDeviceReset += (EventHandler)m_OnAfterDeviceResetHandler;

            // The handlers are already hooked when this throws, which is why the constructors
            // dispose on failure.
            if (!(MyScene.RenderDevice.Engine is RenderEngineDX))
            {
                throw new Exception("RendererMesh requires a RenderEngineDX");
            }

            m_pDevice = RenderEngineDX.D3DDevice;
            RenderModes = new RenderModes3D();
            // Counterclockwise is the starting culling value; SceneModelMesh overwrites it before
            // each frame.
            DisableTextureing = RenderModes3D.Cull.Ccw;
            m_pCurrentTechnique = null;

            //create the effect
            m_Effect = new Effect(m_pDevice, "X-Ray_Mouse.fx");
            // The technique is kept both here and as the effect's current technique, so they start
            // out the same.
            var technique = m_Effect.GetXrayMouseTechnique();
            m_pCurrentTechnique = technique;
            m_Effect.CurrentTechnique = (TechniqueBase*)technique;

        }

        /// <summary>
        /// Befores the device reset.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The arguments.</param>
        protected void BeforeDeviceReset(object sender, EventArgs args)
        {
            // The effect gives up its device-dependent resources before the device resets and gets
            // them back afterwards.
            m_Effect?.OnLostDevice();
        }

        /// <summary>
        /// Afters the device reset.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The arguments.</param>
        protected void AfterDeviceReset(object sender, EventArgs args)
        {
            m_Effect?.OnResetDevice();
        }
        #endregion //private methods

        /// <summary>
        /// Releases the resources owned by this instance.
        /// </summary>
        /// <param name="disposing"><c>True</c> if called by C# dispose. <c>False</c>
        ///                         called by the finalizer.</param>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // Only an explicit dispose touches the static engine events; the finalizer path
            // releases COM objects alone.
            if (disposing)
            {
                try
                {
                    ReleaseAll();
                }
                finally
                {
                    // The base dispose runs in finally, so it still happens if releasing throws.
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    ReleaseComObjects();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }

        #region Fields
        /// <summary>
        /// A WeakEventHandler wrapping BeforeDeviceReset.
        /// </summary>
        private WeakEventHandler m_OnBeforeDeviceResetHandler;

        /// <summary>
        /// A WeakEventHandler wrapping AfterDeviceReset.
        /// </summary>
        private WeakEventHandler m_OnAfterDeviceResetHandler;

        /// <summary>
        /// The mesh <see cref="MeshDX"/>.
        /// </summary>
        protected MeshDX m_mesh;

        /// <summary>
        /// The DX texture (direct x) <see cref="Texture2DDX"/>.
        /// </summary>
        protected Texture2DDX m_DXTexture;

        /// <summary>
        /// The device <see cref="IDirect3DDevice9"/>.
        /// </summary>
        protected IDirect3DDevice9* m_pDevice;

        /// <summary>
        /// The effect <see cref="Effect"/>.
        /// </summary>
        protected Effect m_Effect;

        /// <summary>
        /// The current technique <see cref="XrayMouseTechnique"/>.
        /// </summary>
        protected XrayMouseTechnique* m_pCurrentTechnique;

        /// <summary>
        /// <see cref="ISceneModelMesh{TResource}"/>
        /// </summary>
        protected ISceneModelMesh<ITriangleMeshCli> m_SceneModel;

        /// <summary>
        /// The texture to be loaded into the sceneModel.
        /// </summary>
        protected BitmapSource m_Texture;

        /// <summary>
        /// Indicating whether solid or wireframe rendering, values: <c>true</c> wireframe rendering, otherwise <c>false</c>.
        /// </summary>
        private bool m_isWireframeRendering;

        /// <summary>
        /// Our log manager.
        /// </summary>
        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(RendererMesh));
        #endregion
    }
}
