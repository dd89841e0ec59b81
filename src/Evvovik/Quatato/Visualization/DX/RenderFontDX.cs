using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using VelnoLin.Infrastructure.Core.Weak;
using System.Windows;
using System.Windows.Interop;
using Evvovik.Quatato.Utilities;
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Visualization.DX
{
    internal partial class RenderFontDX : RenderFont, IDisposable
    {
        /// <summary>
        /// ID3DXFont and ID3DXSprite need OnLostDevice before a device reset and OnResetDevice
        /// after it. The static reset events of RenderEngineDX mark those two points.
        /// </summary>
        private unsafe ID3DXFont* m_pD3DFont;
        private unsafe ID3DXSprite* m_pSprite;

        private WeakEventHandler m_OnBeforeDeviceResetHandler = null;
        private WeakEventHandler m_OnAfterDeviceResetHandler = null;

        /// <summary>
        /// Renders the specified text.
        /// </summary>
        public override void RenderText(string text, Point pos, Evvovik.Quatato.Utilities.ArgbColor color)
        {
            Matrix3D transform = new Matrix3D();
            RenderText(text, pos, color, transform);
        }

        #region Semi-Managed Dispose Pattern

        /// <summary>
        /// Runs on the finalizer thread; only Finalize0Instance is reached from here.
        /// </summary>
        ~RenderFontDX()
        {
            Dispose(false);
        }

        /// <summary>
        /// Performs the necessary cleanup of the internal resources.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // true when called from Dispose(), false when called from the finalizer.
            if (disposing)
            {
                // Free other state (managed objects).
                this.DisposeInstance();
            }
            else
            {
                this.Finalize0Instance();
            }
        }

        /// <summary>
        /// Performs the necessary cleanup of the internal resources.
        /// </summary>
        public sealed override void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            // Instruct GC not to call destructor also since it's not required with IDisposable
            GC.SuppressFinalize(this);
        }

        #endregion // Semi-Managed Dispose Pattern
    }
}
