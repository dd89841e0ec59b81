/*
 * Bricking variant of the ray-casting renderer. It keeps its own effect, technique, buffer, device
 * and brick fields beside the base ones, and hides RenderModes and the reset handlers with new.
 * The constructor hooks device resets and loads the bricking effect. Teardown unhooks the resets,
 * disposes each brick, clears the native pointers and then lets the base dispose.
 */
using System;
using System.Collections.Generic;
using Evvovik.Quatato.Visualization.DX;
using VelnoLin.Infrastructure.Core.Weak;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Volume raycasting renderer
    /// </summary>
    public partial class RendererVolumeRayCastingBricking : RendererVolumeRayCasting
    {
        private enum RayCastingSteps
        {
            BeforeRayCasting = 0,
            AfterRayCasting = 1
        }

        /// <summary>
        /// Hooks the device resets (weakly) and makes the effect on the scene's DX device; if a step throws, the
        /// base is disposed. The bricks start empty.
        /// </summary>
        public unsafe RendererVolumeRayCastingBricking(PriorityInfo prio, Scene3D scene, SceneModelVolumeRayCasting sceneModel)
            : base(prio, scene, sceneModel)
        {
            // Set to true only after the last step. The finally then disposes the base whenever an
            // earlier step threw, and since nothing is caught, the exception still propagates.
            var finalize = false;
            try
            {
                _sceneModel = sceneModel;
                RenderModes = new RenderModes3D();
                Bricks = new List<Brick>();

                // Inside this class these names resolve to the new BeforeDeviceReset and
                // AfterDeviceReset, so resets reach m_Effect rather than the base class's effect.
                _onBeforeDeviceResetHandler = new WeakEventHandler(BeforeDeviceReset);
                _onAfterDeviceResetHandler = new WeakEventHandler(AfterDeviceReset);
                RenderEngineDX.OnBeforeDeviceReset += (EventHandler)_onBeforeDeviceResetHandler;
                RenderEngineDX.OnAfterDeviceReset += (EventHandler)_onAfterDeviceResetHandler;

                // The effect is built on the Direct3D device, so any engine other than
                // RenderEngineDX is rejected before the device is read.
                m_engine = scene.RenderDevice.Engine as RenderEngineDX;
                if (m_engine == null)
                {
                    throw new InvalidOperationException("RendererVolumeRayCastingBricking requires a RenderEngineDX");
                }

                m_pDevice = RenderEngineDX.D3DDevice;
                m_Effect = new Effect(m_pDevice, "VolumeRayCastingBricking.fx");
                finalize = true;
            }
            finally
            {
                if (!finalize)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>Unhooks the device resets, then releases the native resources.</summary>
        private void dispose_ManagedResources()
        {
            if (_onBeforeDeviceResetHandler != null)
            {
                RenderEngineDX.OnBeforeDeviceReset -= (EventHandler)_onBeforeDeviceResetHandler;
                RenderEngineDX.OnAfterDeviceReset -= (EventHandler)_onAfterDeviceResetHandler;
            }

            // Each brick frees its own native vectors. Nulling the list makes a repeated call skip
            // this step through the null-conditional.
            Bricks?.ForEach(brick => brick.Dispose());
            Bricks = null;
            dispose_NativeResources();
        }

        /// <summary>The buffers and the technique belong to the device and the effect; they are only cleared.</summary>
        private unsafe void dispose_NativeResources()
        {
            m_Effect?.Dispose();
            m_Effect = null;
            _currentTechnique = null;
            m_vertexBuffer = null;
            m_indexBuffer = null;
            m_instanceBuffer = null;
            m_vertexDeclaration = null;
            m_instanceData = null;
        }

        public override void OnRenderDeviceChanged()
        {
            base.OnRenderDeviceChanged();
        }

        /// <summary>
        /// Hides the base RenderModes, so the constructor's assignment sets this property. Code
        /// holding a RendererVolumeRayCasting reference still sees the base value.
        /// </summary>
        public new RenderModes3D RenderModes { get; set; }

        protected Effect m_Effect;
        protected unsafe VolumeRayCastingBrickingTechnique* _currentTechnique;

        private unsafe IDirect3DDevice9* m_pDevice;
        private unsafe IDirect3DVertexBuffer9* m_vertexBuffer;
        private unsafe IDirect3DIndexBuffer9* m_indexBuffer;
        private unsafe IDirect3DVertexBuffer9* m_instanceBuffer;
        private unsafe IDirect3DVertexDeclaration9* m_vertexDeclaration;
        private unsafe float* m_instanceData;
        private uint m_sizeGeom;
        private uint m_sizeInst;

        private RenderEngineDX m_engine;

        private SceneModelVolumeRayCasting _sceneModel;
        private WeakEventHandler _onBeforeDeviceResetHandler;
        private WeakEventHandler _onAfterDeviceResetHandler;
        private List<Brick> Bricks;

        protected new void BeforeDeviceReset(object sender, EventArgs args)
        {
            if (m_Effect != null)
                m_Effect.OnLostDevice();
        }

        protected new void AfterDeviceReset(object sender, EventArgs args)
        {
            if (m_Effect != null)
                m_Effect.OnResetDevice();
        }

        /// <summary>
        /// The base Dispose(bool) runs in a finally after the local cleanup, so the base effect is
        /// released even if a brick throws while disposing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    dispose_ManagedResources();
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
                    dispose_NativeResources();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }
}
