/*
 * Base renderer for volume ray casting in a Scene3D. It owns an effect that has to follow the
 * Direct3D device through resets: device resources are released before a reset and restored after
 * it. Teardown runs in order: unhook the reset handlers, release the effect, then dispose the
 * base. The base call sits in a finally, so it runs even when the local cleanup throws.
 */
using System;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization.DX;
using VelnoLin.Infrastructure.Core.Weak;
using log4net;
using VelnoLin.Tools.CppCliLib;

namespace Evvovik.Quatato.Visualization
{
    public class RendererVolumeRayCasting : Renderer<Scene3D>
    {
        private RenderModes3D m_renderMode;

        #region fields

        protected Effect effect = null;
        protected unsafe VolumeRayCastingTechnique* technique = null;

        unsafe IDirect3DDevice9* m_pDevice = null;

        Evvovik.Quatato.Visualization.DX.RenderEngineDX m_engine = null;

        SceneModelVolumeRayCasting _sceneModel = null;
        PolygonCliFloat m_data= null;
        #endregion

        #region constructors


        public RendererVolumeRayCasting(PriorityInfo prio, Scene3D scene, SceneModelVolumeRayCasting sceneModel)
            :
            base(prio, scene)
        {
            // If setup throws, the base part is disposed before rethrowing, because the caller
            // never receives an instance it could dispose.
            try
            {
                RenderModes = new RenderModes3D();
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        #endregion

        #region IDisposable Members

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
            } // if else
        }

        void dispose_ManagedResources()
        {
            // Only the before-handler is tested, so the two handlers are expected to be set
            // together. Unhooking stops the static engine events from calling into a disposed
            // renderer.
            if (_onBeforeDeviceResetHandler != null)
            {
                RenderEngineDX.OnBeforeDeviceReset -= (EventHandler)_onBeforeDeviceResetHandler;
                RenderEngineDX.OnAfterDeviceReset -= (EventHandler)_onAfterDeviceResetHandler;
            }

            dispose_NativeResources();
        }

        unsafe void dispose_NativeResources()
        {
            if (effect != null)
                effect.Dispose();
            // Both pointers are cleared so a repeated dispose finds nothing to release. The
            // technique pointer is only forgotten here, not freed.
            effect = null;
            technique = null;
        }
        #endregion

        #region properties
        public RenderModes3D RenderModes
        {
            get { return m_renderMode; }
            set { m_renderMode = value; }
        }

        #endregion

        #region RenderDevice related methods and events

        public override void OnRenderDeviceChanged()
        {
            base.OnRenderDeviceChanged();
        }

        VelnoLin.Infrastructure.Core.Weak.WeakEventHandler _onBeforeDeviceResetHandler = null;
        VelnoLin.Infrastructure.Core.Weak.WeakEventHandler _onAfterDeviceResetHandler = null;

        /// <summary>
        /// Lets the effect drop device-dependent resources before the device resets, and
        /// AfterDeviceReset restores them afterwards. Both do nothing while no effect exists.
        /// </summary>
        protected void BeforeDeviceReset(object sender, EventArgs args)
        {
            if (effect != null)
                effect.OnLostDevice();
        }

        protected void AfterDeviceReset(object sender, EventArgs args)
        {
            if (effect != null)
                effect.OnResetDevice();
        }

        #endregion
    }
}
