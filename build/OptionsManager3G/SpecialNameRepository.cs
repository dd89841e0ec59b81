/*
 * Answers named configuration queries with strings: program, data, log, cache and plugin folders,
 * language codes, site details as an XML fragment, and emigration and reminder settings.
 * Data-folder paths come from the media share's UNC path, with \\localhost\ swapped for this
 * machine's name. SiteCurrent and SiteCollection pass site values through ChangeBadChar before
 * returning them. The emigration, reminder and tooth-scheme setters load their configuration,
 * change one entry and write it back. Nothing is cached, so every getter queries its source again.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using Microsoft.Win32;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Services.Core;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using SIDEXISNG.OptMan.Services;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Emigration;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using Evvovik.SidexisXGStub.RenbeDex;
using Evvovik.SidexisXGStub.RenbeDex.Contracts;

namespace SIDEXISNG {
    /// <summary>
    /// 	this is a special purpose
    /// 	helper ;) (named according to xg)
    /// 
    /// 	it collects values and configuration
    /// 	details which are needed by clients
    /// 	of the optionsmanager
    /// </summary>
    public class SpecialNameRepository {
        /// <summary>
        /// Registry subkey under the 32-bit view of HKEY_CLASSES_ROOT whose default value
        /// GetSidexisLocation reads as the path of the executable.
        /// </summary>
        private const string SIDEXIS_EXE_KEY = @"CLSID\{A5176796-B8FC-11D6-88BA-0050BF06B665}\LocalServer32";
        /// <summary>
        /// Supplies the media share whose UNC path underlies DBDataPath, DBDataPathMaster and
        /// PracticeLogoFile.
        /// </summary>
        private readonly OptMan.MediaShareResolver _mediaShareResolver;
        /// <summary>
        /// Source of the application name, the version strings and the legacy data path.
        /// </summary>
        private readonly ISidexisXGLegacySettings _sidexisXgLegacySettings;

        /// <summary>
        /// Loads and saves the site configuration used by the site, logo and tooth-scheme
        /// properties.
        /// </summary>
        private readonly ISiteManager _siteManager;
        /// <summary>
        /// Global configuration store for the reminder and emigration settings.
        /// </summary>
        private readonly IFenterixCategorizedConfiguration _configuration;
        private readonly IHipaaConfigurationGateway _hipaaConfigurationGateway;
        private ILogger _logger;

        public SpecialNameRepository(OptMan.MediaShareResolver mediaShareResolver,
                                     ISidexisXGLegacySettings sidexisXGLegacySettings, ISiteManager siteManager,
                                     IFenterixCategorizedConfiguration configuration, VelnoLin.Tools.Extensions.Logging.Contracts.ILoggerService loggerService,
                                     IHipaaConfigurationGateway hipaaConfigurationGateway) {
            _hipaaConfigurationGateway = hipaaConfigurationGateway;
            _mediaShareResolver = mediaShareResolver;
            _sidexisXgLegacySettings = sidexisXGLegacySettings;
            _siteManager = siteManager;
            _configuration = configuration;
            _logger = loggerService.GetLogger(GetType());
        }

        /// <summary>
        /// The folder of the registered executable, or an empty string when the registry entry or
        /// the file is missing; FileSystemFacade resolves relative names against it.
        /// </summary>
        public string SidexisPath {
            get { return GetSidexisLocation(false); }
        }

        public string LogPath {
            get {
                // Machine-wide folder, e.g. C:\ProgramData\Evvovik\Log\ on a default setup.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                              "Evvovik",
                              "Log").EnsurePostfixBackSlash();
            }
        }

        /// <summary>
        /// Values are inserted as they come, in the order appname, prettyversion, version, giving a
        /// single empty element with three attributes.
        /// </summary>
        public string SidexisInfo {
            get {
                var appName = _sidexisXgLegacySettings.ApplicationName;
                var version = _sidexisXgLegacySettings.XgFormatedVersion;
                var prettyVersion = _sidexisXgLegacySettings.PrettyVersion;
                return string.Format("<SIDEXISINFO appname=\"{0}\" prettyversion=\"{1}\" version=\"{2}\"></SIDEXISINFO>",
                    appName, prettyVersion, version);
            }
        }


        /// <summary>
        /// Starts from the name of CurrentCulture (for example "de-DE"), lets the localization
        /// helper map it, and formats the result with the invariant culture so the text does not
        /// depend on local number formatting.
        /// </summary>
        public string SystemLanguage {
            get {
                return
                    SidexisLocalization.CreateSpecificCultureForXG(
                        CultureInfo.CurrentCulture.Name).ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Formatted with the invariant culture like SystemLanguage, but the value comes from the
        /// user culture lookup instead of CurrentCulture.
        /// </summary>
        public string UserLanguage {
            get { return SidexisLocalization.GetUserCultureLCIDForXG().ToString(CultureInfo.InvariantCulture); }
        }


        /// <summary>
        /// Identical to DBDataPathMaster; both come from GetPDataPathWithMachineName.
        /// </summary>
        public string DBDataPath {
            get { return GetPDataPathWithMachineName(); }
        }

        /// <summary>
        /// A null, empty, "NOACCESS" or "NONE" value makes this getter throw
        /// FenterixInvalidArgumentException instead of returning.
        /// </summary>
        public string DBDataPathLegacy {
            get {
                var dBDataPathLegacy = _sidexisXgLegacySettings.XGLegacyPath;
                _logger.Debug(string.Format("[DBDataPathLegacy] DBDataPathLegacy = '{0}'", dBDataPathLegacy));
                if (!CheckIfAttributeIsSet(dBDataPathLegacy)) {
                    throw new FenterixInvalidArgumentException("[DBDataPathLegacy] Value is not set '{0}'.", dBDataPathLegacy);
                }
                return dBDataPathLegacy.EnsurePostfixBackSlash();
            }
        }

        [DllImport("kernel32", EntryPoint = "GetLongPathName")]
        private static extern int GetLongPathName(string lpszShortPath, StringBuilder lpszLongPath, int bufSize);

        /// <summary>
        /// Always the constant "running"; the getter reads no state.
        /// </summary>
        public string OptManProbing {
            get { return "running"; }
        }


        public string DBDataPathMaster {
            get { return GetPDataPathWithMachineName(); }
        }

        public string CentralEraserPluginPath {
            get {
                // Example: a data folder of \\PC1\Media\ gives
                // \\PC1\Media\RawDataEraser\ServerPlugins, which is then passed through
                // EnsurePostfixBackSlash.
                var centralEraserPath = Path.Combine(DBDataPathMaster, "RawDataEraser", "ServerPlugins");
                return centralEraserPath.EnsurePostfixBackSlash();
            }
        }

        /// <summary>
        /// Builds share, practice folder and logo file into one path. Every failure, including an
        /// exception from any of the three lookups, ends in the warnings below and an empty string,
        /// so callers must treat empty as no logo.
        /// </summary>
        public string PracticeLogoFile {
            get {
                string uncPathToMediaShare = string.Empty;
                string practicePath = string.Empty;
                string fileNameLogo = string.Empty;
                try {
                    uncPathToMediaShare = ReplaceLocalHostByComputerNameInMediaSharePath();
                    practicePath = _siteManager.ConfigurationFilePath;
                    fileNameLogo = _siteManager.LoadConfiguration().LogoFilename;

                    // Only string.Empty is tested here. A null part passes this check, makes
                    // Path.Combine throw ArgumentNullException, and so also lands in the catch. If
                    // practicePath is rooted, Path.Combine discards the share part.
                    if (uncPathToMediaShare != string.Empty && practicePath != string.Empty && fileNameLogo != string.Empty) {
                        return Path.Combine(uncPathToMediaShare, practicePath, fileNameLogo);
                    }
                } catch (Exception ex) {
                    this._logger.Error("An exception was caught during call to PracticeLogoFile", ex);
                }

                this._logger.Warn("Couldn't construct a valid PracticeLogoFile path. Returning an empty string instead.");
                this._logger.Warn(string.Format("uncPathToMediaShare = '{0}'", uncPathToMediaShare));
                this._logger.Warn(string.Format("practicePath        = '{0}'", practicePath));
                this._logger.Warn(string.Format("fileNameLogo        = '{0}'", fileNameLogo));
                return string.Empty;
            }
        }

        public string SidexisLogoFile {
            get {
                // Reads the optManSettings section of the application configuration. When the
                // section or its SidexisLogoFile key is missing, the result is an empty string;
                // otherwise the file name is placed in an XG folder beside the executing assembly.
                var sidexisSettings = (NameValueCollection)ConfigurationManager.GetSection("optManSettings");
                string legalLogo = sidexisSettings?["SidexisLogoFile"];
                if (legalLogo != null) {
                    var logoFile = Path.Combine(
                        Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "XG", legalLogo);
                    return logoFile;
                }
                return string.Empty;
            }
        }

        public string SiteCurrent {
            // A missing configuration or a missing name yields an empty string, which also keeps
            // ChangeBadChar away from null input.
            get { return ChangeBadChar(_siteManager.LoadConfiguration()?.Name ?? string.Empty); }
            set { }
        }

        public string SiteCollection {
            get {
                var configurationData = _siteManager.LoadConfiguration();
                // Always returns at least an empty SITES root element. With a configuration
                // present, it adds one SITE element with a child per site field, each passed
                // through ChangeBadChar.
                var doc = new XmlDocument();
                var rootNode = doc.CreateElement("SITES");
                doc.AppendChild(rootNode);

                if (configurationData != null) {
                    var siteNode = doc.CreateElement("SITE");
                    rootNode.AppendChild(siteNode);

                    siteNode.AppendChild(doc.CreateElement("NAME")).InnerText =
                        ChangeBadChar(configurationData.Name.GetValueOrDefault(string.Empty));
                    siteNode.AppendChild(doc.CreateElement("ADDNAME")).InnerText =
                        ChangeBadChar(configurationData.AdditionalInfo.GetValueOrDefault(string.Empty));
                    siteNode.AppendChild(doc.CreateElement("STREET")).InnerText =
                        ChangeBadChar(configurationData.Street.GetValueOrDefault(string.Empty));
                    siteNode.AppendChild(doc.CreateElement("ZIP")).InnerText =
                        ChangeBadChar(configurationData.Zip.GetValueOrDefault(string.Empty));
                    siteNode.AppendChild(doc.CreateElement("CITY")).InnerText =
                        ChangeBadChar(configurationData.City.GetValueOrDefault(string.Empty));
                    siteNode.AppendChild(doc.CreateElement("COUNTRY")).InnerText =
                        ChangeBadChar(configurationData.Country.GetValueOrDefault(string.Empty));
                    siteNode.AppendChild(doc.CreateElement("TELEPHONE")).InnerText =
                        ChangeBadChar(configurationData.Phone.GetValueOrDefault(string.Empty));
                    siteNode.AppendChild(doc.CreateElement("FAX")).InnerText =
                        ChangeBadChar(configurationData.Fax.GetValueOrDefault(string.Empty));
                    siteNode.AppendChild(doc.CreateElement("EMAIL")).InnerText =
                        ChangeBadChar(configurationData.EMail.GetValueOrDefault(string.Empty));
                    siteNode.AppendChild(doc.CreateElement("WEB")).InnerText =
                        ChangeBadChar(configurationData.WebAddress.GetValueOrDefault(string.Empty));
                    siteNode.AppendChild(doc.CreateElement("LOGO")).InnerText =
                        ChangeBadChar(configurationData.LogoFilename.GetValueOrDefault(string.Empty));
                    siteNode.AppendChild(doc.CreateElement("FORMAT")).InnerText =
                        ChangeBadChar(configurationData.Format.GetValueOrDefault(string.Empty));
                    // Line breaks produced by the template are then written as the marker ||r|n||.
                    // A format "[NAME][CRLF][CITY]" with name A and city B gives "A\r\nB", stored
                    // as "A||r|n||B"; a lone \n is kept as it is.
                    siteNode.AppendChild(doc.CreateElement("DISPLAY")).InnerText =
                        ChangeBadChar(GetValueForDisplayNodeOrDefault(configurationData).Replace("\r\n", "||r|n||"));
                }

                return doc.OuterXml;
            }
        }

        /// <summary>
        /// Replaces each single quote, double quote, &lt; and &gt; with a space, so the length
        /// stays the same: "a'b &lt;c&gt;" becomes "a b  c ". A null input throws, since the first
        /// Replace is called on it.
        /// </summary>
        private static string ChangeBadChar(string input) {
            var charsToReplace = new Dictionary<string, string> { { "'", " " }, { "<", " " }, { ">", " " }, { "\"", " " } };
            return charsToReplace.Aggregate(input, (current, token) => current.Replace(token.Key, token.Value));
        }


        /// <summary>
        /// No existence check is made: the share path is returned even if the share cannot be
        /// reached.
        /// </summary>
        private string GetPDataPathWithMachineName() {
            var mediaShareName = ReplaceLocalHostByComputerNameInMediaSharePath();
            return mediaShareName.EnsurePostfixBackSlash();
        }

        private string ReplaceLocalHostByComputerNameInMediaSharePath() {
            // The replacement is exact and case-sensitive. On machine PC1, \\localhost\Media
            // becomes \\PC1\Media, but \\LOCALHOST\Media, or a share already named by machine, is
            // returned unchanged.
            var machineNameUncPart = string.Format(@"\\{0}\", Environment.MachineName);
            var mediaShareName =
                _mediaShareResolver.GetMediaShare().UncPath.Replace(@"\\localhost\", machineNameUncPart);
            return mediaShareName;
        }

        /// <summary>
        /// Returns an empty string when Format is null or empty. Otherwise it substitutes each
        /// placeholder such as [NAME] with its site field, and [CRLF] always becomes CR LF.
        /// </summary>
        private string GetValueForDisplayNodeOrDefault(ISiteModel siteConfiguration) {
            var format = siteConfiguration.Format;
            if (String.IsNullOrEmpty(format)) {
                return String.Empty;
            }

            var replacements = new Dictionary<string, string>();
            // Placeholders are registered only through InvokeOnInstanceIfNotNull; a placeholder
            // that gets no entry stays in the text literally.
            siteConfiguration.Name.InvokeOnInstanceIfNotNull(i => replacements.Add("[NAME]", i));
            siteConfiguration.AdditionalInfo.InvokeOnInstanceIfNotNull(i => replacements.Add("[ADDNAME]", i));
            siteConfiguration.Street.InvokeOnInstanceIfNotNull(i => replacements.Add("[STREET]", i));
            siteConfiguration.Zip.InvokeOnInstanceIfNotNull(i => replacements.Add("[ZIP]", i));
            siteConfiguration.City.InvokeOnInstanceIfNotNull(i => replacements.Add("[CITY]", i));
            siteConfiguration.Country.InvokeOnInstanceIfNotNull(i => replacements.Add("[COUNTRY]", i));
            siteConfiguration.Phone.InvokeOnInstanceIfNotNull(i => replacements.Add("[TELEPHONE]", i));
            siteConfiguration.Fax.InvokeOnInstanceIfNotNull(i => replacements.Add("[FAX]", i));
            siteConfiguration.EMail.InvokeOnInstanceIfNotNull(i => replacements.Add("[EMAIL]", i));
            siteConfiguration.WebAddress.InvokeOnInstanceIfNotNull(i => replacements.Add("[WEB]", i));
            replacements.Add("[CRLF]", "\r\n");
            // Each replacement applies to the text as already changed, so a field value that
            // contains a placeholder such as [CRLF] may be expanded as well.
            foreach (var toReplace in replacements) {
                format = format.Replace(toReplace.Key, toReplace.Value);
            }

            return format;
        }

        public string ToothScheme {
            get {
                return _siteManager.IsDentalChartADA ? "1" : "0";
            }
            // The getter reports the ADA flag as "1" or "0". The setter treats only "1" as ADA and
            // any other value as FDI, so exactly one of the two flags is set before the whole site
            // configuration is saved.
            set {
                var siteData = _siteManager.LoadConfiguration();
                siteData.IsAda = value == "1";
                siteData.IsFdi = !siteData.IsAda;
                _siteManager.SaveConfiguration(siteData,null);
            }
        }

        /// <summary>
        /// A sibling of the LogPath folder: both sit in the same folder under
        /// CommonApplicationData.
        /// </summary>
        public string CacheRoot {
            get {
                var commonApplicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

                return Path.Combine(commonApplicationDataPath, "Evvovik", "Cache").EnsurePostfixBackSlash();
            }
        }

        public string CentralSettingsPath {
            get {
                // Example: \\PC1\Media\ gives \\PC1\Media\XGSettings before the trailing backslash
                // is ensured.
                var xgSettingsPath = Path.Combine(DBDataPathMaster, "XGSettings");

                return xgSettingsPath.EnsurePostfixBackSlash();
            }
        }

        public string SiMoConFile { 
            get {
                var config = _configuration.LoadGlobalConfigurationFor<ReminderConfiguration>();
                var reminderCollection = config.ReminderCollection;
                // Returns the ExecutingProgram of the first reminder whose key contains
                // MonitorConstancy (a case-sensitive substring match), or an empty string when no
                // key does.
                foreach (var reminder in reminderCollection.Where(reminder => reminder.Key.Contains("MonitorConstancy"))) {
                    return reminder.ExecutingProgram;
                }
                return string.Empty;
            }

            set {
                var config = _configuration.LoadGlobalConfigurationFor<ReminderConfiguration>();
                var reminderCollection = config.ReminderCollection;
                // Only the first matching reminder is changed; with no match, the collection is
                // stored unchanged. The stored object is a new ReminderConfiguration that carries
                // just this collection.
                foreach (var reminder in reminderCollection.Where(reminder => reminder.Key.Contains("MonitorConstancy"))) {
                    reminder.ExecutingProgram = value;
                    break;
                }
                var newConfig = new ReminderConfiguration() {ReminderCollection = reminderCollection};
                _configuration.StoreGlobalConfigurationFor(newConfig);
            }
        }

        /// <summary>
        /// Formats the HIPAA configuration through ToHipaaString; the configuration is fetched
        /// again on every read.
        /// </summary>
        public string ShowPatientData {
            get { return _hipaaConfigurationGateway.GetHipaaConfiguration().ToHipaaString(); }
        }

        public string ModulesPath {
            get {
                // BaseDirectory normally ends in a backslash, so the concatenation doubles it.
                // GetFullPath collapses the doubled separator, so C:\App\ plus \Modules\ gives
                // C:\App\Modules\.
                var moduleFolderName = NormalizeFolderName(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + "\\Modules\\"));
                this._logger.Debug($"[{nameof(ModulesPath)}] returnValue = '{moduleFolderName}'");
                return moduleFolderName;
            }
        }

        public string Sidexis4Path {
            get {
                // The application base folder itself, normalized the same way as ModulesPath and
                // SharedPath.
                var sidexis4FolderName = NormalizeFolderName(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory));
                this._logger.Debug($"[{nameof(Sidexis4Path)}] returnValue = '{sidexis4FolderName}'");
                return sidexis4FolderName;
            }
        }

        public string DBStationMaster {
            get {
                // Asks the provisioning service on every read. A failed call or a null result is
                // logged with the whole response and turned into
                // FenterixInvalidOperationException.
                var legacyDataResponse = ProvisioningServiceProxy.GetLegacyData();
                if (!legacyDataResponse.Succeeded || legacyDataResponse.Result == null) {
                    _logger.Log(legacyDataResponse);

                    throw new FenterixInvalidOperationException("Retrieving the legacy master station failed.");
                }

                return legacyDataResponse.Result.MasterStation;
            }
        }

        public string SharedPath {
            get {
                var sharedFolderName = NormalizeFolderName(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + "\\Shared\\"));
                this._logger.Debug($"[{nameof(SharedPath)}] returnValue = '{sharedFolderName}'");
                return sharedFolderName;
            }
        }

        #region FSF

        /// <summary>
        /// Reads the default value of the registered LocalServer32 key in the 32-bit registry view,
        /// so a 64-bit process sees the same entry as a 32-bit one. Returns an empty string when
        /// the key or the file is absent. Otherwise it returns the long form of the path, or that
        /// path's folder with a trailing backslash when getFile is false.
        /// </summary>
        private string GetSidexisLocation(bool getFile = true)
        {
            _logger.Debug("[GetSidexisLocation] Enter");
            var key = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, RegistryView.Registry32);
            var subkey = key.OpenSubKey(SIDEXIS_EXE_KEY);
            if (subkey == null)
            {
                _logger.Debug("[GetSidexisLocation] Could not open subkey 'SidexisExeKey'.");
                key.Close();
                return string.Empty;
            }
            // The value must be a bare file path: a value with quotes or arguments fails
            // File.Exists below and yields an empty string.
            var dialogLocation = subkey.GetValue(null).ToString();
            
            if (!File.Exists(dialogLocation)) {
                _logger.Debug($"[GetSidexisLocation] Could not find file '{dialogLocation}'.");
                subkey.Close();
                key.Close();
                return string.Empty;
            }
            subkey.Close();
            key.Close();
            dialogLocation = new LongPathNameProvider(_logger).TryGetLongPathName(dialogLocation);
            if (!getFile) {
                dialogLocation = Path.GetDirectoryName(dialogLocation).EnsurePostfixBackSlash();
            }
            _logger.Debug($"[GetSidexisLocation] Exit end. Return value is '{dialogLocation}'");
            return dialogLocation;
        }


        /// <summary>
        /// Treats null, empty and the exact markers NOACCESS and NONE as unset; a lower-case "none"
        /// counts as set.
        /// </summary>
        private static bool CheckIfAttributeIsSet(string attribute) {
            if (string.IsNullOrEmpty(attribute)) {
                return false;
            }
            if (attribute.Equals("NOACCESS")) {
                return false;
            }
            if (attribute.Equals("NONE")) {
                return false;
            }
            return true;
        }


        /// <summary>
        /// 
        /// This function returns the foldername, the n closes the foldername with a trailing backslash.
        /// </summary>
        /// <param name="folderName">
        /// Expects the foldername.
        /// But you can put whatever you want to.
        /// It is returning the value.
        /// </param>
        /// <returns>
        /// Returns the trimmed folder name with the tailing backslash.
        /// </returns>
        private static string NormalizeFolderName(string folderName) {
            if (String.IsNullOrWhiteSpace(folderName)) {
                return String.Empty;
            }
            // Trimming happens before the check, so "C:\x\  " becomes "C:\x\" and "C:\x" becomes
            // "C:\x\".
            var tmpStr = folderName.Trim();
            if (!tmpStr.EndsWith("\\")) {
                return tmpStr + "\\";
            }
            return tmpStr;
        }
        #endregion

        /// <summary>
        /// Each Forget property below reads or writes the key of the emigration section that its
        /// getter and setter name; every access loads the global configuration again.
        /// </summary>
        public string ForgetMax {
            get { return GetEmigrationConfigurationKey("ForgetMax"); }
            set { SetEmigrationConfigurationKey("ForgetMax", value); }
        }

        public string ForgetStart {
            get { return GetEmigrationConfigurationKey("ForgetStart"); }
            set { SetEmigrationConfigurationKey("ForgetStart", value); }
        }

        public string ForgetKeepDays {
            get { return GetEmigrationConfigurationKey("ForgetKeepDays"); }
            set { SetEmigrationConfigurationKey("ForgetKeepDays", value); }
        }

        public string ForgetTestInterval {
            get { return GetEmigrationConfigurationKey("ForgetTestInterval"); }
            set { SetEmigrationConfigurationKey("ForgetTestInterval", value); }
        }

        public string ForgetableTypeXI {
            get { return GetEmigrationConfigurationKey("ForgetableTypeXI"); }
            set { SetEmigrationConfigurationKey("ForgetableTypeXI", value); }
        }

        public string ForgetableTypeXC {
            get { return GetEmigrationConfigurationKey("ForgetableTypeXC"); }
            set { SetEmigrationConfigurationKey("ForgetableTypeXC", value); }
        }

        public string ForgetableTypeXP {
            get { return GetEmigrationConfigurationKey("ForgetableTypeXP"); }
            set { SetEmigrationConfigurationKey("ForgetableTypeXP", value); }
        }

        public string ForgetableTypeXS {
            get { return GetEmigrationConfigurationKey("ForgetableTypeXS"); }
            set { SetEmigrationConfigurationKey("ForgetableTypeXS", value); }
        }

        public string ForgetableTypeVI {
            get { return GetEmigrationConfigurationKey("ForgetableTypeVI"); }
            set { SetEmigrationConfigurationKey("ForgetableTypeVI", value); }
        }

        public string ForgetableTypeXV {
            get { return GetEmigrationConfigurationKey("ForgetableTypeXV"); }
            set { SetEmigrationConfigurationKey("ForgetableTypeXV", value); }
        }

        public string ForgetableTypeX {
            // The key here carries a literal question mark, ForgetableTypeX?, unlike the property
            // name.
            get { return GetEmigrationConfigurationKey("ForgetableTypeX?"); }
            set { SetEmigrationConfigurationKey("ForgetableTypeX?", value); }
        }

        public string ForgetableTypeV {
            get { return GetEmigrationConfigurationKey("ForgetableTypeV?"); }
            set { SetEmigrationConfigurationKey("ForgetableTypeV?", value); }
        }

        private string GetEmigrationConfigurationKey(string key) {
            _logger.Debug($"GetEmigrationConfigurationKey({key})");
            string section;
            var config = _configuration.LoadGlobalConfigurationFor<EmigrationConfiguration>();
            try {
                // Any exception from the section lookup is replaced by an ArgumentException naming
                // the key, and the original exception is dropped.
                section = config.SiFileDbIni_EmigrationSection[key];
            } catch {
                throw new ArgumentException($"EmigrationConfig can not get value from key [{key}]. Using default value.");
            }

            return section;
        }

        /// <summary>
        /// Loads the whole emigration configuration, sets one key and stores all of it back, so two
        /// setters in a row make two full round trips.
        /// </summary>
        private void SetEmigrationConfigurationKey(string key, string value) {
            _logger.Debug($"SetEmigrationConfigurationKey({key}, {value} )");
            var config = _configuration.LoadGlobalConfigurationFor<EmigrationConfiguration>();
            config.SiFileDbIni_EmigrationSection[key] = value;
            _configuration.StoreGlobalConfigurationFor(config);
        }
    }
}
