using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization.DX
{
    /// <summary>
    /// Provides support for D3DDevice creation from the Direct3D framework.
    /// </summary>
    /// <remarks>
    /// Important: Dispose this object at proper time if you care about managed resources.
    /// Example via using: using (ID3DConfig cfg = new D3DConfigFactory().Create((ApplicationSpecificConfiguration)config)
    /// </remarks>
    public partial class D3DConfig : ID3DConfig
    {
        #region Log4Net Logger 
        static log4net.ILog s_Logger = log4net.LogManager.GetLogger(typeof(D3DConfig));

        static log4net.ILog Logger
        {
            get { return D3DConfig.s_Logger; }
        }
        #endregion // Log4Net Logger 


        unsafe IDirect3D9* m_pD3D;
        unsafe IDirect3DDevice9* m_pDevice;
        /// <summary>
        /// Held by pointer; the D3D creation and presentation settings live in native memory, not
        /// in a managed struct.
        /// </summary>
        unsafe _D3DPRESENT_PARAMETERS_* m_D3DPresentParams;
        unsafe _D3DCAPS9* m_pDeviceCaps;


        #region Creation/Destruction
        private void Delete()
        {
            this.Shutdown();
        }

        #endregion // Creation/Destruction

        #region Properties and Methods

        /// <summary>
        /// The plain Direct3D 9 device uses the managed pool so that resources are restored by the
        /// runtime after a device loss.
        /// </summary>
        public virtual _D3DPOOL ManagedPoolFlag()
        {
            return _D3DPOOL.D3DPOOL_MANAGED;
        }




        public virtual uint TextureUsageFlag()
        {
            return 0;
        }



        public virtual uint MeshCreationFlags()
        {
            return (uint)(_D3DXMESH.D3DXMESH_MANAGED);
        }


        /// <summary>
        /// Render targets are created lockable here, so the CPU can read them back.
        /// </summary>
        public virtual bool RenderTargetLockableFlag()
        {
            return true;
        }


        public unsafe virtual _D3DCAPS9* D3DCaps()
        {
            return m_pDeviceCaps;
        }

        #endregion // Properties and Methods
        #region IDisposable Members
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Delete();
            }
            else
            {
                Delete();
            }
        }
        public void Dispose()
        {
            // Take yourself off the Finalization queue 
            // to prevent finalization code for this object
            // from executing a second time.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }




        #endregion

    }; // class D3DConfig
}
