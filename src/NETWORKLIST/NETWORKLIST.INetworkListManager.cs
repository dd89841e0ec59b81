namespace NETWORKLIST
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.Versioning;

    /// <summary>
    /// Primary interface for the COM object Network List Manager, as exposed by Vista and above.
    /// </summary>
    /// <remarks>
    /// Requires operating system version: Windows Vista or above.
    /// MIDL_INTERFACE("DCB00000-570F-4A9B-8D69-199FDBA5723B")
    /// </remarks>
    [ComImport]
    [Guid("DCB00000-570F-4A9B-8D69-199FDBA5723B")]
    [TypeIdentifier]
    public interface INetworkListManager
    {
        void _VtblGap1_4();

        /// <summary>
        /// Get the connectivity on the machine
        /// </summary>
        [DispId(5)]
        bool IsConnectedToInternet { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(5)] get; }
    }
}
