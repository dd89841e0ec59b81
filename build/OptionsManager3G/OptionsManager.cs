using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Documents;
using VelnoLin.Tools.Extensions.Logging.Contracts;

using Evvovik.OptionsManager.Contracts;

namespace SIDEXISNG
{
    /// <summary>
    /// The options manager for the COM interface.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("A18DA11D-3CBC-4614-8D64-955818822CAF")]
    [ComVisible(true)]
    public class OptionsManager : ReferenceCountedObject, IOptionsManager
    {
        /// <summary>
        /// When the parameterless constructor is used, these fields and Logger stay null.
        /// </summary>
        private readonly FileSystemFacade _fileSystemFacade;
        private readonly SpecialNameHandler _specialNameHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="OptionsManager"/> class.
        /// </summary>
        public OptionsManager()
        {
            // Necessary for COM
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OptionsManager"/> class.
        /// </summary>
        public OptionsManager(FileSystemFacade fileSystemFacade, SpecialNameHandler specialNameHandler, ILoggerService loggerService)
        {
            try
            {
                Logger = loggerService.GetLogger(GetType());
                _fileSystemFacade = fileSystemFacade;
                _specialNameHandler = specialNameHandler;
            }
            catch (Exception exception)
            {
                Logger.Error($"OptionsManager Ctor exception: {exception.Message}\\n{exception.StackTrace}");
            }
        }

        #region Properties

        public ILogger Logger { get; set; }

        #endregion

        /// <summary>
        /// Gets the central plugin directory.
        /// </summary>
        /// <param name="clsid">The CLSID of a COM plugin.</param>
        /// <param name="requestedDir">The plugin name.</param>
        /// <returns>The configured plugin directory.</returns>
        public string this[string clsid, string requestedDir]
        {
            get
            {
                Logger.Debug($"get_CentralPluginDirectory: strCLSID={clsid} strRequestedName={requestedDir}");
                // Invalid arguments and failed lookups give an empty string rather than a COM
                // error.
                string result = CatchAllExtensions.CatchAll(() => this.GetPluginDirectoryInternal(clsid, requestedDir), string.Empty, Logger);
                Logger.Debug($"Result: {result}");
                return result;
            }
        }

        /// <summary>
        /// Forwards to the public indexer so that COM calls get the same logging and empty-string
        /// fallback.
        /// </summary>
        string IOptionsManager.this[string varClsid, string varRequestedDir]
        {
            get
            {
                return this[varClsid, varRequestedDir];
            }
        }

        /// <summary>
        /// Runs when the assembly is registered for COM. The message is printed and the exception
        /// rethrown so that registration fails.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ComRegisterFunction]
        public static void Register(Type t)
        {
            try
            {
                ComHelper.RegasmRegisterLocalServer(t);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ComUnregisterFunction]
        public static void Unregister(Type t)
        {
            try
            {
                ComHelper.RegasmUnregisterLocalServer(t);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw;
            }
        }

        /// <inheritdoc />
        public string GetOption(string strOption, string strDefault)
        {
            // Unlike the Long variants, this has no catch wrapper, so exceptions from the handler
            // reach the caller.
            return this._specialNameHandler.GetOption(strOption, strDefault);
        }

        /// <inheritdoc />
        public int GetOptionLong(string option, int defaultValue)
        {
            Logger.Debug($"GetOptionLong: option={option} defaultValue={defaultValue}");

            // The default goes to the handler as an invariant string, e.g. 5 becomes "5", so a
            // missing option parses back to defaultValue. A stored value that is not an int, or is
            // out of int range, also yields defaultValue.
            int result = CatchAllExtensions.CatchAll(() => int.Parse(this._specialNameHandler.GetOption(option, defaultValue.ToString(CultureInfo.InvariantCulture))), defaultValue, Logger);

            Logger.Debug($"Result: {result}");
            return result;
        }

        /// <inheritdoc />
        public int SetOption(string strOption, string strValue)
        {
            return _specialNameHandler.SetOption(strOption, strValue);
        }

        /// <inheritdoc />
        /// <summary>
        /// Sets an option value.
        /// </summary>
        /// <param name="option">The options key.</param>
        /// <param name="value">The options value.</param>
        /// <returns>0L on success, any other value if it failed.</returns>
        public int SetOptionLong(string option, int value)
        {
            Logger.Debug($"SetOptionLong: option={option} value={value}");
            // The handler's own return code is discarded. The result is 0 if it returns without
            // throwing and -1 if it throws.
            return CatchAllExtensions.CatchAllAndProvideErrorCode(() => _specialNameHandler.SetOption(option, value.ToString(CultureInfo.InvariantCulture)), 0, -1, Logger);
        }

        /// <inheritdoc />
        public string GetSectionNames(string FileName)
        {
            Logger.Debug($"GetSectionNames: FileName={FileName}");
            // Any failure, including an empty section list, gives an empty string.
            string result = CatchAllExtensions.CatchAll(() => this.GetSectionNamesInternal(FileName), string.Empty, Logger);
            Logger.Debug($"Result: {result}");
            return result;
        }

        #region Private members

        /// <summary>
        /// Gets the section names of the ini file.
        /// </summary>
        /// <param name="fileName">The name of the ini file.</param>
        /// <returns>The read information or an empty string.</returns>
        private string GetSectionNamesInternal(string fileName)
        {
            FilePath filePath = this._fileSystemFacade.BuildFilePath(fileName);

            // Only files whose extension is ".ini" are read. For anything else the file is not
            // opened and an empty string is returned.
            if (filePath.FileExtension != ".ini")
            {
                return string.Empty;
            }

            using (Stream fileStream = filePath.VerifyReadableStream(false))
            {
                // Names are joined with "\n", e.g. "A\nB". Aggregate without a seed throws on a
                // file with no sections, and GetSectionNames turns that into an empty string.
                return fileStream.LoadIniDocument().SectionNames.Select(it => it.ToString(CultureInfo.InvariantCulture)).Aggregate((l, r) => l + "\n" + r);
            }
        }

        /// <summary>
        /// Requests the plugin directory from the file system facade.
        /// </summary>
        /// <param name="strClsid">The clsid of the associated COM plugin.</param>
        /// <param name="strRequestedName">The plugin's name.</param>
        /// <returns>The plugin directory.</returns>
        private string GetPluginDirectoryInternal(string strClsid, string strRequestedName)
        {
            // Null or empty arguments are rejected here, and the caller's CatchAll turns the
            // rejection into an empty string.
            Assertion.NotNullOrEmpty(strClsid, () => strClsid);
            Assertion.NotNullOrEmpty(strRequestedName, () => strRequestedName);

            // A backslash is always appended, e.g. "C:\Plugins" becomes "C:\Plugins\".
            return this._fileSystemFacade.ProvidePluginDirectory(strRequestedName, strClsid) + @"\";
        }

        #endregion
    }

}
