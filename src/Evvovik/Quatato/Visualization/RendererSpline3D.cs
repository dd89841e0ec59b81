/*
 * Builds a GPU tube mesh from the scene model's spline and an effect set to the x-ray mouse
 * technique on the Direct3D device of the DX engine. Weak handlers on the static RenderEngineDX
 * reset events tell the effect to release and restore its device state. InvalidateSplineMesh
 * reloads the spline data into the same mesh object. Disposing unsubscribes the handlers, then
 * frees the mesh and effect, and disposes the base last.
 */
using log4net;
using VelnoLin.Infrastructure.Core.Weak;
using VelnoLin.Tools.CppCliLib;
using Evvovik.Quatato.Domain.Core;
using Evvovik.Quatato.Visualization.DX;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Draws the spline tube mesh through an effect that is recovered across device resets.
    /// </summary>
    public class RendererSpline3D : Renderer<Scene>
    {
        #region Private Attributes
        private WeakEventHandler m_OnBeforeDeviceResetHandler;
        private WeakEventHandler m_OnAfterDeviceResetHandler;
        /// <summary>
        /// Source of the spline geometry, read by the constructor and again by
        /// InvalidateSplineMesh.
        /// </summary>
        private SceneModelSpline3D m_sceneModel;

        private Effect m_Effect;
        private unsafe XrayMouseTechnique* m_pCurrentTechnique;
        private unsafe IDirect3DDevice9* m_pDevice;
        private MeshDX m_mesh;
        #endregion

        /// <summary>
        /// Builds the tube mesh of the scene model on the scene's DX device, drawn with the x-ray mouse technique;
        /// if a step throws, the base is disposed.
        /// </summary>
        public unsafe RendererSpline3D(PriorityInfo priority, Scene scene, SceneModelSpline3D sceneModel) : base(priority, scene)
        {
            var finalize = false;
            // finalize turns true only after the mesh is filled, so a throw from any earlier step
            // runs base.Dispose(true).
            try
            {
                m_sceneModel = sceneModel;

                m_OnBeforeDeviceResetHandler = new WeakEventHandler(BeforeDeviceReset);
                m_OnAfterDeviceResetHandler = new WeakEventHandler(AfterDeviceReset);
                RenderEngineDX.OnBeforeDeviceReset += (System.EventHandler)m_OnBeforeDeviceResetHandler;
                RenderEngineDX.OnAfterDeviceReset += (System.EventHandler)m_OnAfterDeviceResetHandler;

                // The raw device pointer read next comes from RenderEngineDX, so any other engine
                // is rejected before it is used.
                if (!(scene.RenderDevice.Engine is RenderEngineDX))
                {
                    throw new System.InvalidOperationException("RendererSpline3D requires a RenderEngineDX");
                }

                m_pDevice = RenderEngineDX.D3DDevice;
                m_Effect = new Effect(m_pDevice, "X-Ray_Mouse.fx");
                // The technique pointer is obtained from the effect and is only valid while
                // m_Effect lives, which is why FinalDispose clears it together with the effect.
                m_pCurrentTechnique = m_Effect.GetXrayMouseTechnique();
                m_Effect.CurrentTechnique = (TechniqueBase*)m_pCurrentTechnique;

                var mesh = new MeshDXPosNormal(m_pDevice);
                mesh.SetData(m_sceneModel.SplineMesh);
                // m_mesh is assigned only after SetData succeeds, so InvalidateSplineMesh still
                // sees null if filling the mesh throws.
                m_mesh = mesh;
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

        private void DisposeManaged()
        {
            // The handler instances created in the constructor are removed, so the static events
            // stop calling into this renderer.
            RenderEngineDX.OnBeforeDeviceReset -= (System.EventHandler)m_OnBeforeDeviceResetHandler;
            RenderEngineDX.OnAfterDeviceReset -= (System.EventHandler)m_OnAfterDeviceResetHandler;
            FinalDispose();

        }

        private unsafe void FinalDispose()
        {
            m_mesh?.Dispose();
            m_mesh = null;
            m_Effect?.Dispose();
            m_Effect = null;
            m_pCurrentTechnique = null;
        }

        #region Custom Methods
        /// <summary>
        /// Refreshes the existing GPU mesh in place; if no mesh has been created yet this does
        /// nothing.
        /// </summary>
        public void InvalidateSplineMesh()
        {
            if (m_mesh != null)
            {
                // Assumes the mesh is a MeshDXPosNormal; any other type leaves a null.
                var derivedMesh = m_mesh as MeshDXPosNormal;
                // Reloads whatever SplineMesh the model holds now into the existing device mesh,
                // without creating a new one.
                derivedMesh.SetData(m_sceneModel.SplineMesh);
                m_mesh = derivedMesh;
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// The null check turns both reset handlers into no-ops once FinalDispose has released the
        /// effect.
        /// </summary>
        private void BeforeDeviceReset(object sender, System.EventArgs args)
        {
            m_Effect?.OnLostDevice();
        }

        private void AfterDeviceReset(object sender, System.EventArgs args)
        {
            m_Effect?.OnResetDevice();
        }
        #endregion

        #region IDisposable Members
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Only the disposing path removes the event subscriptions; the other path frees just
            // the mesh and effect.
            if (disposing)
            {
                try
                {
                    DisposeManaged();
                }
                finally
                {
                    // Runs in finally so the base is disposed even when the local cleanup throws.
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

    }
}
