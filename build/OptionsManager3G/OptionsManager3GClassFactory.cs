using System;
using System.Runtime.InteropServices;

using VelnoLin.Tools.Extensions.Logging.Contracts;

using Evvovik.OptionsManager.Contracts;

namespace SIDEXISNG
{
    /// <summary>
    /// Facilitates COM activation.
    /// </summary>
    public class OptionsManager3GClassFactory : IClassFactory
    {
        private readonly FileSystemFacade _fileSystemFacade;
        private readonly SpecialNameHandler _specialNameHandler;
        private readonly ILoggerService _loggerService;

        /// <summary>
        /// These dependencies are shared by every OptionsManager this factory creates.
        /// </summary>
        public OptionsManager3GClassFactory(FileSystemFacade fileSystemFacade, SpecialNameHandler specialNameHandler, ILoggerService loggerService)
        {
            this._loggerService = loggerService;
            this._specialNameHandler = specialNameHandler;
            this._fileSystemFacade = fileSystemFacade;
        }

        /// <summary>
        /// Creates a new instance of the object associated with this class factory.
        /// </summary>
        /// <param name="pUnkOuter">A pointer to the controlling IUnknown interface for the object created by the class factory.</param>
        /// <param name="riid">The GUID of the interface ID.</param>
        /// <param name="ppvObject">A buffer to receive the interface pointers for the requested interface ID.</param>
        /// <returns>A HRESULT value indicating success if this method is successful or an error code.</returns>
        public int CreateInstance(IntPtr pUnkOuter, ref Guid riid, out IntPtr ppvObject)
        {
            ppvObject = IntPtr.Zero;

            // Aggregation is not supported. ThrowExceptionForHR raises an exception that carries
            // this HRESULT back to the caller.
            if (pUnkOuter != IntPtr.Zero)
            {
                // CLASS_E_NOAGGREGATION
                Marshal.ThrowExceptionForHR(unchecked((int)0x80040110));
            }

            // Accepts the OptionsManager's own GUID, IDispatch and IUnknown. Every accepted IID is
            // answered with an IOptionsManager pointer.
            if (riid == new Guid("A18DA11D-3CBC-4614-8D64-955818822CAF") || riid == new Guid("00020400-0000-0000-C000-000000000046") || riid == new Guid("00000000-0000-0000-C000-000000000046"))
            {
                // Each call creates a new OptionsManager instance.
                ppvObject = Marshal.GetComInterfaceForObject(new OptionsManager(this._fileSystemFacade, this._specialNameHandler, this._loggerService), typeof(IOptionsManager));
            }
            else
            {
                // E_NOINTERFACE
                Marshal.ThrowExceptionForHR(unchecked((int)0x80004002));
            }

            // This is only reached on success, because both failures leave through exceptions.
            return 0;
        }

        /// <summary>
        /// This function currently does nothing.
        /// </summary>
        /// <param name="lockServer">Specifies whether to increment or decrement the server lock count.</param>
        /// <returns>A HRESULT value indicating success.</returns>
        public int LockServer(bool lockServer)
        {
            // No lock count is kept, and S_OK is always returned.
            return 0;
        }
    }
}
