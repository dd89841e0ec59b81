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
        /// <summary>
        /// Marks the phase relative to ray casting.
        /// </summary>
        private enum RayCastingSteps
        {
            BeforeRayCasting = 0,
            AfterRayCasting = 1
        }

        public override void OnRenderDeviceChanged()
        {
            base.OnRenderDeviceChanged();
        }

        /// <summary>
        /// Hides the base RenderModes. Code that holds a base reference sees the base value, not
        /// this one.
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

        /// <summary>
        /// Declared with new, not override, so BeforeDeviceReset on this type acts on m_Effect, not
        /// the base effect.
        /// </summary>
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
        /// Does the same as the base class, but calls its own private cleanup, then always disposes
        /// the base.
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
