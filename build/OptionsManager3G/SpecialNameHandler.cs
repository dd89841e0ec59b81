/*
 * Reads and writes options addressed by string keys, through three lookups built once by
 * reflection in the constructor. Keys naming a string property of SpecialNameRepository, or
 * "AvailablePrinters", go to delegates bound to that repository or to the printer list. On
 * SetOption, a fixed GUID key takes its value as the name of a parameterless method of
 * SpecialActionRepository to run. Every other key is a slash-separated path: a file name resolved
 * through FileSystemFacade, then an ini section and optional entry, or an XPath into an xml file.
 * GetOption and SetOption wrap the internal work with CatchAll helpers, passing the default value
 * or the numeric codes along with the logger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VelnoLin.Tools.Documents;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using SIDEXISNG.OptMan;
using SIDEXISNG.OptMan.SpecialNames;

namespace SIDEXISNG
{
    public class SpecialNameHandler
    {
        /// <summary>
        /// Keyed by special name; each delegate is bound to one repository instance, so every call
        /// reads or writes its current state.
        /// </summary>
        private readonly Dictionary<string, Func<string>> _specialNameGetter;
        private readonly Dictionary<string, Action<string>> _specialNameSetter;
        private readonly Dictionary<string, Action> _specialActionPerformer;
        private readonly ILogger _logger;
        private readonly FileSystemFacade _fileSystemFacade;
        /// <summary>
        /// Only SetOption treats this key specially, and only when the value names a known action;
        /// GetOption treats it like any other key.
        /// </summary>
        private const string SPECIAL_ACTION_KEY = "{4F7310B1-1C46-4A7E-95C8-32FCECE48034}";

        public SpecialNameHandler(FileSystemFacade fileSystemFacade, ILoggerService loggerService,
            SpecialNameRepository specialNameRepository, PrinterFactory printerFactory, SpecialActionRepository specialActionRepository)
        {
            _fileSystemFacade = fileSystemFacade;
            _logger = loggerService.GetLogger(GetType());

            // The printer list is fetched once, and the AvailablePrinters getter and setter both
            // bind to this same instance.
            var availablePrinters = printerFactory.GetAvailablePrinters();

            _specialNameGetter = this.BuildSpecialNameGetters(specialNameRepository, availablePrinters);
            _specialNameSetter = this.BuildSpecialNameSetters(specialNameRepository, availablePrinters);
            _specialActionPerformer = this.BuildSpecialActionPerformer(specialActionRepository);
        }

        public string GetOption(string option, string defaultValue)
        {
            _logger.Debug(string.Format("[GetOption] Option = '{0}' Default = '{1}'", option, defaultValue));
            // GetOptionInternal does the lookup; defaultValue and the logger are handed to
            // CatchAll with it.
            var result = CatchAllExtensions.CatchAll(() => GetOptionInternal(option), defaultValue, _logger);
            _logger.Debug(string.Format("[GetOption] Result = '{0}'", result));
            return result;
        }

        public int SetOption(string option, string value)
        {
            _logger.Debug(string.Format("[SetOption] Option = '{0}' Value = '{1}'", option, value));
            // The values 0 and -1 and the logger are handed to CatchAllAndProvideErrorCode with
            // the write.
            var result = CatchAllExtensions.CatchAllAndProvideErrorCode(() => SetOptionInternal(option, value), 0, -1, _logger);
            _logger.Debug(string.Format("[SetOption] Result = '{0}'", result));
            return result;
        }

        private void SetOptionInternal(string key, string value)
        {
            // The order is special action, then writable special name, then file option. A GUID
            // key whose value is not a known action falls through to the later checks.
            if (this.IsSpecialAction(key, value))
            {
                _logger.Debug(string.Format("[SetOptionInternal] Performing special action [{0}]", value));
                PerformSpecialAction(value);
                return;
            }
            if (IsWriteableSpecialName(key))
            {
                _logger.Debug(string.Format("[SetOptionInternal] Setting special name [{0}]", key));
                WriteSpecialName(key, value);
                return;
            }
            _logger.Debug("[SetOptionInternal] Setting standard option");
            SetStandardOption(key, value);
        }

        private string GetOptionInternal(string option)
        {
            // Reading consults only the getters. A name that has only a setter is therefore looked
            // up as a file path.
            if (!IsReadableSpecialName(option))
            {
                return GetStandardOption(option);
            }
            return GetSpecialName(option);
        }

        private bool IsWriteableSpecialName(string specialName)
        {
            return this._specialNameSetter.ContainsKey(specialName);
        }

        private bool IsReadableSpecialName(string specialName)
        {
            return _specialNameGetter.ContainsKey(specialName);
        }

        private bool IsSpecialAction(string actionKey, string actionName)
        {
            return actionKey == SPECIAL_ACTION_KEY && this._specialActionPerformer.ContainsKey(actionName);
        }

        private void WriteSpecialName(string specialNameKey, string specialKeyValue)
        {
            // From SetOptionInternal the key is already known to be present; the throw covers any
            // other caller.
            if (this._specialNameSetter.ContainsKey(specialNameKey))
            {
                this._specialNameSetter[specialNameKey](specialKeyValue);
                return;
            }
            throw new ArgumentException("specialNameKey");
        }

        private string GetSpecialName(string specialName)
        {
            // Calls the getter now, so the returned string reflects the repository's state at this
            // moment.
            if (this._specialNameGetter.ContainsKey(specialName))
            {
                return this._specialNameGetter[specialName]();
            }
            throw new FenterixInvalidArgumentException("GetSpecialName {0}", new object[]
            {
                specialName
            });
        }

        private string GetStandardOption(string keyPath)
        {
            _logger.Debug(string.Format("GetStandardOption: keyPath  = '{0}'", keyPath));
            // For example, "Settings.ini/General/Path" yields the file "Settings.ini", the section
            // "General" and the entry "Path".
            var pathFragments = keyPath.Split(new[] { '/' });
            var filename = pathFragments[0];
            _logger.Debug(string.Format("GetStandardOption: filename = '{0}'", filename));
            var filePath = this._fileSystemFacade.BuildFilePath(filename);
            _logger.Debug(string.Format("GetStandardOption: filePath.FileExtension = '{0}'", filePath.FileExtension));
            // The stream is opened before the extension is checked, so an unsupported extension
            // still opens and disposes it before the ArgumentException.
            using (var stream = filePath.VerifyReadableStream(false))
            {
                switch (filePath.FileExtension)
                {
                    case ".ini":
                        // Two fragments read a whole section and three read a single entry. Any
                        // other count is rejected, including keys whose entry names contain '/'.
                        if (pathFragments.Length != 2 && pathFragments.Length != 3)
                        {
                            throw new ArgumentException(
                                string.Format("Number of options must be 2 or 3 - given length {0}",
                                    pathFragments.Length), "keyPath");
                        }
                        var iniDocument = stream.LoadIniDocument();
                        return pathFragments.Length == 3 ? iniDocument.ReadSingleValue(pathFragments[1], pathFragments[2]) : iniDocument.ReadCompleteSection(pathFragments[1]);

                    case ".xml":
                        if (pathFragments.Length < 2)
                        {
                            throw new ArgumentException(
                                string.Format("options length must be 2 - given length {0}", pathFragments.Length),
                                "keyPath");
                        }
                        // The XPath is everything after "filename/" with leading slashes trimmed.
                        // For example, "Config.xml/Root/Item" gives "Root/Item", and
                        // "Config.xml//Root" gives "Root". The length check above guarantees the
                        // slash that Substring skips.
                        var xPathFragment = keyPath.Substring(filename.Length + 1).TrimStart(new[] { '/' });
                        var xmlDocument = stream.LoadXmlDocument();
                        return xmlDocument.ReadXmlValue(xPathFragment);
                }
                throw new ArgumentException("key");
            }
        }

        private void SetStandardOption(string keyPath, string value)
        {
            // Keys use the same format as in GetStandardOption, so a value written here can be
            // read back with the same key.
            var pathFragments = keyPath.Split(new[] { '/' });
            var filename = pathFragments[0];
            var filePath = this._fileSystemFacade.BuildFilePath(filename);
            string fileExtension = filePath.FileExtension;
            switch (fileExtension)
            {
                case ".ini":
                    // Unlike the read path, this passes true to VerifyReadableStream.
                    using (var fileStream = filePath.VerifyReadableStream(true))
                    {
                        var iniDocument = fileStream.LoadIniDocument();
                        // Two fragments replace a whole section with the value and three set one
                        // entry. Any other count throws before anything is saved.
                        switch (pathFragments.Length)
                        {
                            case 2:
                                iniDocument.WriteCompleteSection(pathFragments[1], value);
                                break;
                            case 3:
                                iniDocument.WriteSingleValue(pathFragments[1], pathFragments[2], value);
                                break;
                            default:
                                throw new ArgumentException("key");
                        }
                        // The document is saved to the file's full path while the stream opened
                        // above is still undisposed.
                        iniDocument.Save(filePath.CompletePath);
                    }
                    return;


                case ".xml":
                    if (pathFragments.Length < 2)
                    {
                        throw new ArgumentException("key");
                    }
                    // The XPath is derived as in GetStandardOption.
                    var xpathFragment = keyPath.Substring(filename.Length + 1).TrimStart(new[] { '/' });
                    // The xml write path loads the file from its full path with XmlDocument, not
                    // through the stream helper used for reading.
                    var xmlDocument = new System.Xml.XmlDocument();
                    // Failures loading, writing or saving XML are logged and rethrown, so
                    // SetOption reports an error for them.
                    try
                    {
                        this._logger.Debug("Attempt to load xml document...");
                        xmlDocument.Load(filePath.CompletePath);
                        this._logger.Debug("Attempt to load xml document... done!");
                        xmlDocument.InvokeOnInstanceIfNotNull((document) =>
                        {
                            this._logger.Debug("Attempt to write xml document...");
                            this._logger.Info(string.Format("Document = '{0}' XPath = '{1}' Value = '{2}'", filePath.CompletePath, xpathFragment, value));
                            document.WriteXmlValue(xpathFragment, value);
                            this._logger.Debug("Attempt to write xml document... done!");
                            this._logger.Debug("Attempt to save xml document...");
                            document.Save(filePath.CompletePath);
                            this._logger.Debug("Attempt to save xml document... done!");
                        });
                    }
                    catch (Exception e)
                    {
                        _logger.Info("Failed to access xml document!", e);
                        throw;
                    }
                    finally
                    {
                        var disposable = xmlDocument as IDisposable;
                        disposable?.Dispose();
                    }
                    return;
            }
            // Extensions other than .ini and .xml are rejected without touching the file.
            throw new ArgumentException("key");
        }

        /// <summary>
        /// The readable special names are the names of the repository's string properties, e.g. "OptManProbing",
        /// each read through its getter; the printer list stands under the name of its class, "AvailablePrinters".
        /// </summary>
        private Dictionary<string, Func<string>> BuildSpecialNameGetters(SpecialNameRepository specialNameRepository, AvailablePrinters availablePrinters)
        {
            // The printer entry is added after ToDictionary, so it overwrites any repository
            // property that has the same name.
            var getters = GetSpecialNameProperties(property => property.GetGetMethod())
                .ToDictionary(property => property.Name, property => (Func<string>)Delegate.CreateDelegate(typeof(Func<string>), specialNameRepository, property.GetGetMethod()));
            getters[nameof(AvailablePrinters)] = availablePrinters.GetPrinterXML;
            return getters;
        }

        /// <summary>
        /// The writable special names are the repository's string properties with a setter, and the printer list.
        /// </summary>
        private Dictionary<string, Action<string>> BuildSpecialNameSetters(SpecialNameRepository specialNameRepository, AvailablePrinters availablePrinters)
        {
            // Only properties with a public setter qualify, so read-only properties are absent
            // from this lookup. A write to one falls through to the file path.
            var setters = GetSpecialNameProperties(property => property.GetSetMethod())
                .ToDictionary(property => property.Name, property => (Action<string>)Delegate.CreateDelegate(typeof(Action<string>), specialNameRepository, property.GetSetMethod()));
            setters[nameof(AvailablePrinters)] = availablePrinters.SetPrinterXML;
            return setters;
        }

        /// <summary>
        /// The special actions are the repository's public methods without parameters, named as they are, e.g.
        /// "SyncSLIDASettingsToSidexis4".
        /// </summary>
        private Dictionary<string, Action> BuildSpecialActionPerformer(SpecialActionRepository specialActionRepository)
        {
            // DeclaredOnly limits the search to methods declared on SpecialActionRepository
            // itself, excluding inherited ones. Because the method must also take no parameters,
            // no two entries can share a name, so ToDictionary cannot meet a duplicate key.
            return typeof(SpecialActionRepository).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .Where(method => method.ReturnType == typeof(void) && method.GetParameters().Length == 0)
                .ToDictionary(method => method.Name, method => (Action)Delegate.CreateDelegate(typeof(Action), specialActionRepository, method));
        }

        /// <summary>
        /// Keeps public instance properties of type string whose chosen accessor is public.
        /// GetGetMethod and GetSetMethod without arguments return null for a missing or non-public
        /// accessor.
        /// </summary>
        private static IEnumerable<PropertyInfo> GetSpecialNameProperties(Func<PropertyInfo, MethodInfo> accessor)
        {
            return typeof(SpecialNameRepository).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(property => property.PropertyType == typeof(string) && accessor(property) != null);
        }

        private void PerformSpecialAction(string key)
        {
            // The indexer throws KeyNotFoundException for an unknown key. SetOptionInternal calls
            // this only after IsSpecialAction has confirmed the key.
            _specialActionPerformer[key]();
        }
    }
}
