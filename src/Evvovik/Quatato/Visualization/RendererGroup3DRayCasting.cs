/*
 * Draws a volumetric scene either as plain surfaces or, when a ray-cast volume renderer is
 * attached, through a geometry-buffer pass followed by ray casting. Render picks the path by
 * checking RayCastRenderer, and overlay objects are drawn last on both paths. Setting RenderDevice
 * hooks the DX engine's line callback and loads a depth-map effect. Initialize, Finish and Dispose
 * forward to the ray-cast renderer when one is set.
 */
using System;
using Evvovik.Quatato.Visualization.DX;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Evvovik.Quatato.Visualization
{
    public partial class RendererGroup3DRayCasting : RendererGroup3DVolumetric
    {
        public RendererGroup3DRayCasting(PriorityInfo priority,
                                         Scene3DVolumetric scene)
            : base(priority, scene)
        {
        }

        /// <summary>
        /// Nulling the field after disposal sends later Render calls down the surface-only path and
        /// makes Initialize and Finish skip the ray caster.
        /// </summary>
        private void DestroyRayCastRenderer()
        {
            if (RayCastRenderer != null)
            {
                RayCastRenderer.Dispose();
                RayCastRenderer = null;
            }
            ReleaseUnmanagedResources();
        }
        public override void Initialize()
        {
            base.Initialize();
            if (RayCastRenderer != null)
                RayCastRenderer.Initialize();
        }
        public unsafe override void Render()
        {
            if (RayCastRenderer == null)
            {
                ((MyScene.RenderDevice.Engine as RenderEngineDX).RenderingLines) = null;
                SceneObjectsRendererGroup.Render();
                SurfaceRendererGroup.RenderModes.ColorBufferEnable = true;
                SurfaceRendererGroup.RenderModes.ZFunc = RenderModes3D.CompareFunc.Less;
                // Surfaces are drawn twice with opposite cull modes, so each pass keeps one face
                // orientation. With ZFunc Less, the nearer fragment wins where the two passes
                // overlap.
                SurfaceRendererGroup.RenderModes.CullMode = RenderModes3D.Cull.Cw;
                SurfaceRendererGroup.Render();
                SurfaceRendererGroup.RenderModes.CullMode = RenderModes3D.Cull.Ccw;
                SurfaceRendererGroup.Render();
            }
            else
            {
                (MyScene.RenderDevice.Engine as RenderEngineDX).RenderingLines = new RenderLinesDelegate(RenderLines);
                // The geometry buffer is cleared each frame, then filled with scene objects and
                // then surfaces. The ray-cast pass runs afterwards so that it reads this frame's
                // geometry.
                Module1.ClearGeometryBuffer((MyScene.RenderDevice.Engine as RenderEngineDX));
                RenderToGeometryBuffer((MyScene.RenderDevice.Engine as RenderEngineDX), SceneObjectsRendererGroup);
                if (SurfaceRendererGroup.MeshRenderers.Count > 0)
                {
                    // SetDefaults resets the cull and depth settings that the surface-only path
                    // may have left behind before buffer output is enabled. The whole surface pass
                    // is skipped when there are no meshes.
                    SurfaceRendererGroup.RenderModes.SetDefaults();
                    SurfaceRendererGroup.RenderModes.RenderToGeometryBuffer = true;
                    RenderToGeometryBuffer((MyScene.RenderDevice.Engine as RenderEngineDX), SurfaceRendererGroup);
                }
                RayCastRenderer.RenderModes.SetDefaults();
                RayCastRenderer.Render();
            }
            OverlayObjectsRendererGroup.Render();
        }
        public override void Finish()
        {
            base.Finish();
            if (RayCastRenderer != null)
                RayCastRenderer.Finish();
        }
        public RendererVolumeRayCasting RayCastRenderer
        {
            get
            { return m_rayCastRenderer; }
            set
            { m_rayCastRenderer = value; }
        }
        public override IRenderDevice RenderDevice
        {
            set
            {
                unsafe
                {
                    base.RenderDevice = value;
                    if (RayCastRenderer != null)
                        RayCastRenderer.RenderDevice = value;
                    // The engine check comes after the base group and the ray caster have already
                    // received the device, so a non-DX engine throws with those assignments
                    // already made.
                    RenderEngineDX renderEngine = value.Engine as RenderEngineDX;
                    if (renderEngine == null)
                    { throw new Exception("RendererGroupRayCasting requires a RenderEngineDX"); }
                    renderEngine.RenderingLines = new RenderLinesDelegate(RenderLines);
                    m_device = RenderEngineDX.D3DDevice;
                    m_currentTechnique = null;
                    // Each device assignment builds a new Effect from the depth-map file on the
                    // engine's static D3D device. It also stores and activates that effect's
                    // depth-map technique, replacing the previous effect and technique fields.
                    Effect effect = new Effect(m_device, "DephtMap.fx");
                    m_Effect = effect;
                    DepthMapTechnique* depthMapTechnique = effect.dop();
                    m_currentTechnique = depthMapTechnique;
                    this.m_Effect.CurrentTechnique = ((TechniqueBase*)depthMapTechnique);
                    return;
                }
            }
        }
        /// <summary>
        /// When A_0 is true, the managed ray caster is disposed together with the unmanaged
        /// resources; when it is false, only the unmanaged resources are released. The finally
        /// blocks make base.Dispose run even if the release throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
        {
            if (A_0)
            {
                try
                {
                    DestroyRayCastRenderer();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    ReleaseUnmanagedResources();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
        private RendererVolumeRayCasting m_rayCastRenderer;
        /// <summary>
        /// Raw native pointers that are set only in the RenderDevice setter.
        /// </summary>
        private unsafe IDirect3DDevice9* m_device;
        private Effect m_Effect;
        private unsafe DepthMapTechnique* m_currentTechnique;
    }
}
