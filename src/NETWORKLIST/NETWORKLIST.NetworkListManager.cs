namespace NETWORKLIST
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The COM class of the Network List Manager as its instances are cast: the object created from
    /// its CLSID answers the calls of <see cref="INetworkListManager"/>.
    /// </summary>
    [ComImport]
    [Guid("DCB00000-570F-4A9B-8D69-199FDBA5723B")]
    [TypeIdentifier]
    public interface NetworkListManager : INetworkListManager
    {
    }
}
