/*
 * Owns a native library module handle that starts out null and is released through
 * Module1.FreeLibrary when the factory is disposed. Both Dispose paths lead to Delete, which does
 * the actual release.
 */
using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization.Rendering;

namespace Evvovik.Quatato.Visualization.DX
{
    /// <summary>
    /// Factory for ID3DConfig objects.
    /// </summary>
    public class D3DConfigFactory : IDisposable
    {
        #region Log4Net Logger 
        static log4net.ILog s_Logger = log4net.LogManager.GetLogger(typeof(D3DConfigFactory));

        static log4net.ILog Logger
        {
            get { return D3DConfigFactory.s_Logger; }
        }
        #endregion // Log4Net Logger 

        private unsafe HINSTANCE__* m_hD3DLib;


        public unsafe D3DConfigFactory()
        {
            m_hD3DLib = null;
        }



        private unsafe void Delete()
        {
            // Only a non-null handle is passed to FreeLibrary, so disposing a factory whose handle
            // was never set does nothing.
            if (m_hD3DLib != null)
            {
                Module1.FreeLibrary(m_hD3DLib);
            }
        }

        #region IDisposable Members
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Both branches call Delete, so explicit disposal and the non-disposing path release
            // the handle the same way.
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
    }
}
