/*
 * Groups the renderers of a volumetric 3D scene into four parts: a list for scene objects, a
 * surface group, a volume renderer and a list for overlay objects. The constructor creates the two
 * lists and the surface group, and VolumeRenderer stays null until a caller assigns it.
 * Initialize, Finish and the RenderDevice setter pass the call to each part in that fixed order
 * and skip the parts that are null. Renderers throws NotImplementedException, so the parts are
 * exposed through their own accessors instead. Dispose(true) disposes and clears all four parts.
 */
using VelnoLin.Infrastructure.Core;
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using log4net;

namespace Evvovik.Quatato.Visualization
{
    public class RendererGroup3DVolumetric : RendererGroupBase<Scene3DVolumetric>
    {
        #region Lifetime ----------------------------------------------------------------------

        protected static ILog s_Logger = LogManager.GetLogger(typeof(RendererGroup3DVolumetric));

        public RendererGroup3DVolumetric(PriorityInfo priority, Scene3DVolumetric scene) : base(priority, scene)
        {
            // If creating a sub-group throws, finalize stays false and the finally block disposes
            // the base part before the exception propagates.
            bool finalize = false;
            try
            {
                // These have to be initialized here as the Rendering Manager query the sub rendering groups from the 3DVolumentric rendering groups to access their respective priority to build the rendering list
                // The creation of subrendering group in the activation method is therefore too late

                m_SceneObjectsRG = new RendererGroupList(new PriorityInfo (0.0), scene);
                // All three sub-groups get priority 0.0 and the same scene as this group.
                m_OverlayObjectsRG = new RendererGroupList(new PriorityInfo (0.0), scene);
                m_SurfaceRendererGroup = new RendererGroupSurface3DVolumetric(new PriorityInfo (0.0), scene);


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

        #endregion

        #region Private Methods ----------------------------------------------------------------------

        /// <summary>
        /// Disposes scene objects, volume, surface and overlay in turn, clearing each field. The
        /// group also disposes whatever VolumeRenderer holds, so an assigned renderer becomes owned
        /// by the group.
        /// </summary>
        private void DisposeManaged()
        {
            m_SceneObjectsRG?.Dispose();
            m_SceneObjectsRG = null;
            VolumeRenderer?.Dispose();
            VolumeRenderer = null;
            m_SurfaceRendererGroup?.Dispose();
            m_SurfaceRendererGroup = null;
            m_OverlayObjectsRG?.Dispose();
            m_OverlayObjectsRG = null;
            FinalDispose();
        }

        /// <summary>
        /// No field of this class needs finalizer cleanup, so the non-disposing path only reaches
        /// base.Dispose(false).
        /// </summary>
        private void FinalDispose()
        {
        }

        #endregion

        #region IRendererGroup Members

        /// <summary>
        /// Null until assigned from outside; every member that forwards to it checks for null
        /// first.
        /// </summary>
        public RendererVolume3D VolumeRenderer { get; set; }

        /// <summary>
        /// Setter only. The two lists are used without a null check, so this requires that the
        /// group has not been disposed.
        /// </summary>
        public override IRenderDevice RenderDevice
        {
            set
            {
                m_SceneObjectsRG.RenderDevice = value;
                // A VolumeRenderer assigned after this setter has run does not receive the device
                // from here.
                if (SurfaceRendererGroup != null) SurfaceRendererGroup.RenderDevice = value;
                if (VolumeRenderer != null) VolumeRenderer.RenderDevice = value;
                m_OverlayObjectsRG.RenderDevice = value;
            }
        }

        public RendererGroupSurface3DVolumetric SurfaceRendererGroup => m_SurfaceRendererGroup;

        public RendererGroupList SceneObjectsRendererGroup => m_SceneObjectsRG;

        public RendererGroupList OverlayObjectsRendererGroup => m_OverlayObjectsRG;

        public override IEnumerable<RendererBase> Renderers => throw new NotImplementedException("RendererGroup3DVolumetric.Renderers");

        #endregion

        #region IRenderable Members

        /// <summary>
        /// Order is scene objects, surface, volume, overlays; Finish and the RenderDevice setter
        /// use the same order.
        /// </summary>
        public override void Initialize()
        {
            m_SceneObjectsRG.Initialize();
            SurfaceRendererGroup?.Initialize();
            VolumeRenderer?.Initialize();
            m_OverlayObjectsRG.Initialize();
        }

        public override void Finish()
        {
            m_SceneObjectsRG.Finish();
            SurfaceRendererGroup?.Finish();
            VolumeRenderer?.Finish();
            m_OverlayObjectsRG.Finish();
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// On the disposing path, the finally block makes base.Dispose(true) run even when
        /// disposing a sub-group throws.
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
        #endregion

        #region Private Attributes ----------------------------------------------------------------------

        private RendererGroupList m_SceneObjectsRG;
        private RendererGroupList m_OverlayObjectsRG;
        private RendererGroupSurface3DVolumetric m_SurfaceRendererGroup;

        #endregion
    }
}
