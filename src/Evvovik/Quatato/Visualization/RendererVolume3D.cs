/*
 * Wraps a DXVolumeRenderer for a 3D scene and switches its volume rendering technique when the
 * scene model reports a change to the surface setting. The constructor requires that the scene's
 * engine is a RenderEngineDX. It stores the static device pointer and subscribes to the model's
 * SurfaceChanged event and, through weak handlers, to the engine's static device-reset events.
 * Surface changes, reset notifications and VolumeSize all act on m_pDXRenderer and do nothing
 * while it is null. Dispose(true) removes all three subscriptions before it disposes the DX
 * renderer, while Dispose(false) only disposes the DX renderer.
 */
using System;
using System.ComponentModel.Design;
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Weak;
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.Domain.Core;
using Evvovik.Quatato.Domain.Core;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Evvovik.Quatato.Visualization.DX;
using log4net;

namespace Evvovik.Quatato.Visualization
{
    public class RendererVolume3D : Renderer<Scene3D>
    {
        public unsafe RendererVolume3D(PriorityInfo priority, Scene3D scene, SceneModelVolume3D sceneModel) : base(priority, scene)
        {
            // m_pDXRenderer starts null, so ActivateRenderSettings, VolumeSize and both reset
            // handlers do nothing until it holds a renderer.
            m_pDXRenderer = null;
            // If any step throws, finalize stays false and the finally block disposes the base
            // part before the exception propagates.
            var finalize = false;

            try
            {
                DepthMapPtr = null;
                RenderModes = new RenderModes3D();

                // The cast only checks the engine type; the device pointer is read from the static
                // RenderEngineDX.D3DDevice.
                var renderDeviceConcrete = scene.RenderDevice.Engine as RenderEngineDX;
                if (renderDeviceConcrete == null)
                {
                    throw new InvalidOperationException("RendererVolume3D requires a RenderEngineDX");
                }
                m_pDevice = RenderEngineDX.D3DDevice;
                m_SceneModel = sceneModel;
                // A method group is used, so DisposeManaged can remove an equal delegate with the
                // same expression.
                m_SceneModel.VRSettings.SurfaceChanged += SurfaceChangedHandler;

                m_view = scene;

                // Start with a nonsense offscreen size
                m_previousOffscreenSize.X = -1;
                m_previousOffscreenSize.Y = -1;
                var finalSize = m_view.RenderDevice.FramebufferDimension;

                m_OnBeforeDeviceResetHandler = new WeakEventHandler(BeforeDeviceReset);
                m_OnAfterDeviceResetHandler = new WeakEventHandler(AfterDeviceReset);
                RenderEngineDX.OnBeforeDeviceReset += (EventHandler)m_OnBeforeDeviceResetHandler;
                RenderEngineDX.OnAfterDeviceReset += (EventHandler)m_OnAfterDeviceResetHandler;

                // The clipping flag is read once, so later changes to PresentationConfiguration do
                // not reach this instance.
                m_isSurfaceClippingEnabled = PresentationConfiguration.IsSurfaceClippingEnabled;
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

        /// <summary>
        /// Runs only on the Dispose(true) path: it removes the model and engine subscriptions and
        /// then frees the DX renderer.
        /// </summary>
        private void DisposeManaged()
        {
            m_SceneModel.VRSettings.SurfaceChanged -= SurfaceChangedHandler;

            RenderEngineDX.OnBeforeDeviceReset -= (EventHandler)m_OnBeforeDeviceResetHandler;
            RenderEngineDX.OnAfterDeviceReset -= (EventHandler)m_OnAfterDeviceResetHandler;
            FinalDispose();
        }

        /// <summary>
        /// Runs on both dispose paths; the null check and clearing make a repeated call do nothing.
        /// </summary>
        private void FinalDispose()
        {
            m_pDXRenderer?.Dispose();
            m_pDXRenderer = null;
        }

        #region IRenderer Members

        /// <summary>
        /// Left empty, without calling the base implementation.
        /// </summary>
        public override void OnRenderDeviceChanged()
        {
        }

        /// <summary>
        /// The getter always returns false.
        /// </summary>
        public bool FrontToBackTechnique
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get => false;
        }

        public RenderModes3D RenderModes { get; set; }

        /// <summary>
        /// Set to null in the constructor; this class never releases the texture it points to.
        /// </summary>
        public unsafe IDirect3DTexture9* DepthMapPtr { get; set; }

        public void SetDefaultRenderMode()
        {
            RenderModes.SetDefaults();
        }
        #endregion

        #region IVolumeRenderer Members

        /// <summary>
        /// Forwards the small-texture choice to the DX renderer; the call is ignored while there is
        /// no DX renderer.
        /// </summary>
        public void VolumeSize([MarshalAs(UnmanagedType.U1)] bool useSmall)
        {
            m_pDXRenderer?.SetUseSmallTexture(useSmall);
        }

        #endregion

        #region Custom Members

        private void SurfaceChangedHandler(object sender, SurfaceChangedEventArgs args)
        {
            ActivateRenderSettings(args.IsSurfaceEnabled);
        }

        /// <summary>
        /// Chooses the surface-clipped technique only when the surface is enabled and
        /// TechniqueHelper.IsValid accepts that technique. Otherwise it uses the plain volumetric
        /// technique, so an enabled surface with an invalid clipped technique still renders the
        /// plain volume. It then applies the technique to the model's volumes and invalidates the
        /// model's transfer function.
        /// </summary>
        private unsafe void ActivateRenderSettings([MarshalAs(UnmanagedType.U1)] bool isSurfaceEnabled)
        {
            if (m_pDXRenderer == null)
            {
                return;
            }
            m_pDXRenderer.GetTechnique();

            VolumeRenderingTechniqueBase* pSelectedTechnique;
            if (isSurfaceEnabled && TechniqueHelper.IsValid((TechniqueBase*)m_pDXRenderer.TechniqueVolumetricSurfaceClipped))
            {
                pSelectedTechnique = (VolumeRenderingTechniqueBase*)m_pDXRenderer.TechniqueVolumetricSurfaceClipped;
            }
            else
            {
                pSelectedTechnique = (VolumeRenderingTechniqueBase*)m_pDXRenderer.TechniqueVolumetric;
            }
            m_pDXRenderer.SetTechnique(pSelectedTechnique, m_SceneModel.Volumes);
            m_SceneModel.VRSettings.InvalidateTransferFunction();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Tells the DX renderer that the device is about to be reset; the null check covers resets
        /// that happen before a renderer exists or after FinalDispose.
        /// </summary>
        private void BeforeDeviceReset(object sender, EventArgs args)
        {
            m_pDXRenderer?.OnLostDevice();
        }

        /// <summary>
        /// Tells the DX renderer that the device reset has finished, pairing with
        /// BeforeDeviceReset.
        /// </summary>
        private void AfterDeviceReset(object sender, EventArgs args)
        {
            m_pDXRenderer?.OnResetDevice();
        }
        #endregion

        #region IDisposable Members

        private static ILog Logger =>s_Logger;

        private Scene3D m_view;
        private SceneModelVolume3D m_SceneModel;
        private DXVolumeRenderer m_pDXRenderer;
        private static ILog s_Logger = LogManager.GetLogger(typeof(RendererVolume3D));
        private Dimension m_previousOffscreenSize;
        private Dimension m_currentOffscreenSize;
        private unsafe IDirect3DDevice9* m_pDevice;
        private bool m_isSurfaceClippingEnabled;
        private WeakEventHandler m_OnBeforeDeviceResetHandler;
        private WeakEventHandler m_OnAfterDeviceResetHandler;

        /// <summary>
        /// Halves the framebuffer size in each axis and truncates to int. For example, 1025 x 768
        /// gives 512 x 384. Both sizes come from the same RenderDevice.FramebufferDimension
        /// property.
        /// </summary>
        private Dimension ComputeOffscreenSize()
        {
            Dimension clipSize;
            var displaySize = m_view.RenderDevice.FramebufferDimension;
            var scene3d = m_view;
            var viewportSize = scene3d.RenderDevice.FramebufferDimension;

            clipSize = new Dimension((int)(viewportSize.X / 2), (int)(displaySize.Y / 2));
            return clipSize;
        }
        #endregion

        /// <summary>
        /// On the disposing path, the finally block makes base.Dispose(true) run even if removing
        /// the subscriptions throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DisposeManaged();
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
                    FinalDispose();
                }
                finally
                {
                    base.Dispose(false);
                }
            }

        }
    }
}
