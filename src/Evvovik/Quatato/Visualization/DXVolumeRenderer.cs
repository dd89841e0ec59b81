using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Evvovik.Quatato.Visualization.DX;


// ReSharper disable once CheckNamespace
namespace Evvovik.Quatato.Visualization
{
    /**
     * Volume renderer object. This object makes use of the effect framework.
     */

    public unsafe partial class DXVolumeRenderer : IDisposable
    {
        /**
         * Constructor using the given effect file.
         */

        protected DXVolumeRenderer(IDirect3DDevice9* pDevice, string fxFile)
        {
            m_pDevice = pDevice;
            m_pClipBox = new ClipBox();
            // 290 slices is the starting slice count; SetNumberOfSlices changes it.
            m_iNumSlices = 290;

            _disposed = false;

            // Init creates the effect and looks up its techniques, so the device must be set
            // before it runs.
            Init(fxFile);
        }

        public DXVolumeRenderer(IDirect3DDevice9* pDevice)
        {
            m_pDevice = pDevice;
            m_pClipBox = new ClipBox();
            m_iNumSlices = 290;
            m_useSmallTexture = false;

            _disposed = false;

            Init("VolumeRendering.fx");
        }

        /**
         *  release all resources, unhook from device handlers
         */

        private void ReleaseAll()
        {
            // The flag is set first, so it marks this instance as disposed even if a release below
            // throws.
            _disposed = true;

            m_Effect?.Dispose();
            m_Effect = null;

            ReleaseComObjects();
        }

        /**
         * A function to set the number of slices to use.
         */

        public void SetNumberOfSlices(int iNumSlices)
        {
            // The value is stored as given, with no range check.
            m_iNumSlices = iNumSlices;
        }

        /**
         * Set use a small texture or a large texture.
         */

        public void SetUseSmallTexture([MarshalAs(UnmanagedType.U1)] bool useSmallTexture)
        {
            m_useSmallTexture = useSmallTexture;
        }

        /**
         * A function to get the volume rendering technique.
         */

        public VolumeRenderingTechniqueBase* GetTechnique()
        {
            return m_pCurrentTechnique;
        }

        /**
         * Remove all clip planes.
         */

        public void RemoveAllClipPlanes()
        {
            // Removing the clip planes means resetting the shared clip box in place; the same
            // object is kept.
            Module1.InitClipBox(m_pClipBox);
        }

        /**
         * This function releases resources prior to a device reset.
         */

        public virtual void OnLostDevice()
        {
            // Both reset hooks do nothing once the effect has been released.
            m_Effect?.OnLostDevice();
        }

        /**
         * This function re-initializes resources after a device reset.
         */

        public virtual void OnResetDevice()
        {
            m_Effect?.OnResetDevice();
        }

        /**
         * Protected init function.
         */

        protected void Init(string fxFile)
        {
            // Create the effect using the given effect file

            Effect effect = new Effect(m_pDevice, fxFile);
            m_Effect = effect;

            // No technique is current after init; the volumetric techniques are looked up here but
            // not made active.
            m_pCurrentTechnique = null;

            m_pTechniqueVolumetric = effect.GetTechniqueVolumetric();
            m_pTechniqueVolumetricSurfaceClipped = m_Effect.GetTechniqueVolumetricSurfaceClipped();
        }
        #region IDispose

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // The effect is disposed only on explicit dispose; the finalizer path releases COM
                // objects alone.
                ReleaseAll();
            }
            else
            {
                ReleaseComObjects();
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(true);
            // Once disposed explicitly, the finalizer need not run.
            GC.SuppressFinalize(this);
        }

        #endregion //IDispose

        #region PrivateFields

        protected IDirect3DDevice9* m_pDevice;
        protected Effect m_Effect;
        protected ClipBox m_pClipBox;
        protected int m_iNumSlices;
        protected bool m_useSmallTexture;
        protected VolumeRenderingTechniqueBase* m_pCurrentTechnique;
        protected PreIntegrationTechnique* m_pTechniqueVolumetric;
        protected PreIntegrationWithDepthMapTechnique* m_pTechniqueVolumetricSurfaceClipped;

        private bool _disposed;


        public PreIntegrationTechnique* TechniqueVolumetric => m_pTechniqueVolumetric;

        public PreIntegrationWithDepthMapTechnique* TechniqueVolumetricSurfaceClipped => m_pTechniqueVolumetricSurfaceClipped;


        #endregion
    }
}
