using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization.Rendering;

namespace Evvovik.Quatato.Visualization.DX
{
    /// <remarks>
    /// This class provides the interface to the Direct3D engine.
    /// One instance of this class per surface is allowed:
    /// To draw an additional surface in a different window (in the same or in a different
    /// process), create another instance of this class (this is a system requirement!!!!!).
    /// 
    ///        a. OK support for multiple render windows/views (associations with other windows "render destinations")
    ///		   b. OK can abstract away from a single process per device model (referenced from different 
    ///           processes) it does not require you to create two devices for one window; a device may be 
    ///           associated with zero or more windows (all in the same process)
    ///        c. OK cannot 'seamlessly' change from fullscreen to window mode and vice versa; 
    ///           requires full device recreation.
    ///        
    /// </remarks>
    public partial class RenderEngineWpfDX : RenderEngineDX
    {
        private D3DImage m_d3dImage;

        public RenderEngineWpfDX(IRenderDevice device, D3DImage d3dImage) : base(device)
        {
            m_d3dImage = d3dImage;
        }
        #region Atens main rendering routine
        /// <summary>
        /// Called to prepare for the next pass.
        /// </summary>
        /// <param name="offscreen">Flag indicating that we the rendering result should not be transferred to the screen.</param>
        /// <returns><see langword="true"/>, if preparations were sucessful; otherwise <see langword="false"/>.</returns>
        protected override bool BeginRendering(IRenderEngineLock engineLockToken, bool offscreen)
        {
            return base.BeginRendering(engineLockToken, offscreen);
        }

        /// <summary>
        /// Called when the rendering has finished.
        /// </summary>
        protected override void FinishRendering(IRenderEngineLock engineLockToken)
        {
            base.FinishRendering(engineLockToken);
        }

		protected override void PostFinishRendering(IRenderEngineLock engineLockToken, bool updateImageBuffer)
		{
            // Screenshot passes arrive with updateImageBuffer false and leave the displayed image
            // alone. D3DImage is a DispatcherObject, so the invalidation must run on the UI
            // thread.
            if (updateImageBuffer)
            {
                UiInvokeDuringExclusiveAccess(
                    engineLockToken,
                    delegate
                    {
                        D3DImageInvalidate();
                    });
            }  
		}
        #endregion

        protected override void OnReset()
        {
            // OnReset can be reached from the render thread through HandleDeviceState, so it
            // re-enters itself on the D3DImage thread. Dispatcher.Invoke blocks, so the caller
            // waits until the whole reset has finished.
            if (!m_d3dImage.CheckAccess())
            {
                m_d3dImage.Dispatcher.Invoke(new Action(OnReset));
                return;
            }

            Debug.Assert(m_d3dImage.CheckAccess(), "OnReset() should be executed in the UI thread.");

            // notify the D3DImage object to release all the resources associated with
            // the current Direct3D9 object.
            m_d3dImage.Lock();
            // Passing a zero pointer inside Lock/Unlock makes D3DImage drop its surface reference
            // before the device reset invalidates it. The last argument enables software fallback.
            m_d3dImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero, true);
            m_d3dImage.Unlock();
            
            // Handle remaining reset stuff
            base.OnReset();
        }
    }
}
