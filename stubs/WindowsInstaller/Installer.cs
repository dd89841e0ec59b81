// A plain stand-in for WindowsInstaller, the COM interop of the Windows Installer (msi.dll, ProgID
// WindowsInstaller.Installer), written from its one caller in this tree. It does no installer work: Installer is not
// a COM import, so an object made from the ProgID cannot be cast to it and the caller reports that it could not
// create the installer.
namespace WindowsInstaller
{
    using System.Collections;

    public interface Installer
    {
        /// <summary>
        /// The product codes of the installed products.
        /// </summary>
        IEnumerable Products { get; }

        /// <summary>
        /// A property of an installed product.
        /// </summary>
        string this[string product, string attribute] { get; }
    }
}
