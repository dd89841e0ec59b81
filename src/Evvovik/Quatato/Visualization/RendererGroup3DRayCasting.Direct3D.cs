using Evvovik.Quatato.Visualization.DX;

namespace Evvovik.Quatato.Visualization
{
    // The Direct3D half of RendererGroup3DRayCasting. Direct3D is not part of this build (see Evvovik.Quatato.Visualization.DX's
    // D3DConfig.Direct3D.cs): the geometry buffer pass draws nothing, the line effect is the group's depth map
    // effect, which holds no native effect here (a null effect), and the effect is the only unmanaged resource.

    public partial class RendererGroup3DRayCasting
    {
        /// <summary>Draws the group into the engine's geometry buffer (depth and colour for the ray caster).</summary>
        private void RenderToGeometryBuffer(RenderEngineDX engine, RendererGroupList group)
        {
        }

        /// <summary>The effect the engine draws lines with, for the view matrix and eye.</summary>
        private unsafe ID3DXEffect* RenderLines(D3DXMATRIX matrix, D3DXVECTOR4 eye)
        {
            return null;
        }

        private unsafe void ReleaseUnmanagedResources()
        {
            m_Effect?.Dispose();
            m_Effect = null;
            m_currentTechnique = null;
        }
    }
}
