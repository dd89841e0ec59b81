using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Evvovik.OptionsManager.Contracts
{
    /// <summary>
    /// The options manager's COM interface (ProgID SIDEXISNG.OptionsManager), through which legacy plug-ins and
    /// other programs read and write the options of the ini and xml files ("file/section/key" or "file/xpath")
    /// and the special names, and ask for their plug-in directory.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IOptionsManager
    {
        /// <summary>
        /// The central plug-in directory of the COM plug-in with the given CLSID, with a trailing backslash.
        /// </summary>
        [IndexerName("CentralPluginDirectory")]
        string this[string varClsid, string varRequestedDir] { get; }

        /// <summary>
        /// Reads an option; the default when it cannot be read.
        /// </summary>
        string GetOption(string strOption, string strDefault);

        /// <summary>
        /// Reads an option as a number; the default when it cannot be read or is not a number.
        /// </summary>
        int GetOptionLong(string option, int defaultValue);

        /// <summary>
        /// Writes an option or performs a special action; 0 on success.
        /// </summary>
        int SetOption(string strOption, string strValue);

        /// <summary>
        /// Writes an option as a number; 0 on success.
        /// </summary>
        int SetOptionLong(string option, int value);

        /// <summary>
        /// The section names of an ini file, separated by line feeds.
        /// </summary>
        string GetSectionNames(string FileName);
    }
}
