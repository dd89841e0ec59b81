using Evvovik.Quatato.Visualization.DX;

namespace Evvovik.Quatato.Visualization
{
    // The Direct3D half of DXVolumeRenderer. Direct3D is not part of this build (see Evvovik.Quatato.Visualization.DX's D3DConfig.Direct3D.cs):
    // the renderer holds no COM objects (textures, vertex buffers) to release, and a technique is only made current,
    // in the renderer and in its effect; no volume texture is built for it.

    public unsafe partial class DXVolumeRenderer
    {
        private void ReleaseComObjects()
        {
        }

        /// <summary>Makes the technique the one the volume is drawn with.</summary>
        public void SetTechnique(VolumeRenderingTechniqueBase* technique, DerivedVolumesVolumeRendering volumes)
        {
            m_pCurrentTechnique = technique;
            if (m_Effect != null)
            {
                m_Effect.CurrentTechnique = (TechniqueBase*)technique;
            }
        }
    }
}
