/*
 * Creates a volumetric 3D scene with a RendererGroup3DRayCasting, which is given priority 0.0 and
 * no scene in the base-constructor call. On explicit disposal, the scene removes m_RendererGroup
 * from Rendering and disposes it before the base cleanup runs.
 */
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Evvovik.Quatato.Visualization
{
    public class Scene3DRayCasting : Scene3DVolumetric
    {
        public Scene3DRayCasting()
            : base(new RendererGroup3DRayCasting(new PriorityInfo (0.0), null))
        {
        }

        private void FinalDispose()
        {
            Rendering.RemoveRenderer(m_RendererGroup);

            m_RendererGroup?.Dispose();
        }
        #region IDisposable Members

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    FinalDispose();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // The finalizer path does not run FinalDispose, so the renderer group is neither
                // removed nor disposed here.
                base.Dispose(false);
            }

        }
        #endregion
    }
}
