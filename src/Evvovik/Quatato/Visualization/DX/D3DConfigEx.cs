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
    public partial class D3DConfigEx : ID3DConfig
    {
        #region Log4Net Logger 
        static log4net.ILog s_Logger = log4net.LogManager.GetLogger(typeof(D3DConfigEx));

        static log4net.ILog Logger
        {
            get { return D3DConfigEx.s_Logger; }
        }
        #endregion // Log4Net Logger 

        /// <summary>
        /// Usage flag for dynamic textures, declared locally for the Ex device.
        /// </summary>
        private const uint D3DUSAGE_DYNAMIC = 0x00000200;

        unsafe IDirect3D9Ex* m_pD3D;
        unsafe IDirect3DDevice9Ex* m_pDevice;
        unsafe _D3DPRESENT_PARAMETERS_* m_D3DPresentParams;
        unsafe _D3DCAPS9* m_pDeviceCaps;


        #region Creation/Destruction

        private void Delete()
        {
            this.Shutdown();
        }



        #endregion

        #region Proeprteies and Methods :: ID3DConfig
        /// <summary>
        /// Despite the name, the Ex device returns the default pool; its resources live in video
        /// memory.
        /// </summary>
        public virtual _D3DPOOL ManagedPoolFlag()
        {
            return _D3DPOOL.D3DPOOL_DEFAULT;
        }




        /// <summary>
        /// Default-pool textures that the CPU must update need dynamic usage, which is why this
        /// pairs with the default pool above.
        /// </summary>
        public virtual uint TextureUsageFlag()
        {
            return D3DUSAGE_DYNAMIC;
        }



        /// <summary>
        /// Zero means no managed flag, keeping meshes in the default pool as well.
        /// </summary>
        public virtual uint MeshCreationFlags()
        {
            return 0;
        }

        /// <summary>
        /// Render targets on the Ex device are not lockable.
        /// </summary>
        public virtual bool RenderTargetLockableFlag()
        {
            return false;
        }

        public unsafe virtual _D3DCAPS9* D3DCaps()
        {
            return m_pDeviceCaps;
        }
        #endregion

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


    }; // class D3DConfigEx
}
