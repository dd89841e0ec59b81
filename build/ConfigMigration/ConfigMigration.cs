/*
 * Copies configuration files from an old installation directory into a new one and then converts
 * the old settings into the new configuration stores. Run reads four command line arguments and
 * turns them into three directory properties. It decides from the machine name whether this
 * station is the master, loads the blacklists and then builds an ordered list of Action delegates,
 * which it invokes one after another. Early steps copy files; later steps either edit the copied
 * INI and XML files in place or read them and write settings through Configuration, SiteManager
 * and the HIPAA writer. Master-only steps share _siteModel and _memoryStream, which are filled
 * between LoadSiteInformation and SaveSiteInformation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using VelnoLin.Business.MediaManagement.Contracts.Configuration.AutoPostprocessing;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Documents;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Emigration;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Slida;
using Evvovik.Sidexis.Business.Common.Contracts.Tools;
using ConfigMigration.Contracts;
using OpenWorksGmbH.Extensions;

namespace ConfigMigration
{
    /// <summary>
    /// One instance carries state across all steps of a run: the three directory properties set by
    /// Run, plus _siteModel and _memoryStream set by the master steps. Run does not reset any of
    /// them, so a second Run on the same instance starts with the values the first run left behind.
    /// </summary>
    public class ConfigMigration : IConfigMigration
    {
        /// <summary>
        /// Used only by MigratePatientData, which passes it the five display flags taken from the
        /// old sidexis.ini.
        /// </summary>
        private readonly IHipaaConfigurationWriter _hipaaConfigurationWriter;

        /// <summary>
        /// Null until LoadSiteInformation assigns it from SiteManager. MigrateToothScheme,
        /// MigrateSiteInformation and MigrateSerialNumber then set properties on this same object,
        /// and SaveSiteInformation hands it back to SiteManager.
        /// </summary>
        private ISiteModel _siteModel;

        /// <summary>
        /// Holds the bytes of the site logo file read by MigrateSiteInformation. It is created only
        /// when that file exists and is then passed to SiteManager.SaveConfiguration together with
        /// _siteModel.
        /// </summary>
        private MemoryStream _memoryStream;


        /// <summary>
        /// Only stores the injected services. Nothing is loaded here: the blacklists are loaded in
        /// Run, and the site model is loaded in LoadSiteInformation. The logger is requested for
        /// GetType(), the runtime type, so a derived class logs under its own name.
        /// </summary>
        public ConfigMigration(ILoggerService loggerService, IBlacklistProvider blacklistProvider, IFileFacade fileFacade, IFenterixCategorizedConfiguration configuration, ISiteManager siteManager, IHipaaConfigurationWriter hipaaConfigurationWriter)
        {
            _hipaaConfigurationWriter = hipaaConfigurationWriter;
            Logger = loggerService.GetLogger(GetType());
            BlacklistProvider = blacklistProvider;
            FileFacade = fileFacade;
            Configuration = configuration;
            SiteManager = siteManager;
        }


        /// <summary>
        /// The old installation directory, taken from -oldsidexispath and normalized through
        /// EnsurePostfixBackSlash in Run. It is the source of every copy step, and
        /// CustomizeNGMGMXml uses it as a fallback location for the ASTRA executable.
        /// </summary>
        public string SidexisXgProgramPath { get; set; }


        /// <summary>
        /// Taken from -pdatapath. It is the root for Settings\sites.xml, the site logo,
        /// Setup\Sidexis\setup.ini and plugins.ini, and all of these are read only by master-only
        /// steps.
        /// </summary>
        public string PDataPath { get; set; }


        /// <summary>
        /// The new installation directory, taken from -newsidexispath. Copies land here, and every
        /// step after the copies reads or edits the files under it.
        /// </summary>
        public string SidexisXgProgramPathSidexis4Subsystem { get; set; }


        /// <summary>
        /// Its Guids list drives the removals in plugins.xml and plugins.ini, and its Programs list
        /// drives the removals in ngmgm.xml. Run calls LoadLists once before any step, so the lists
        /// are in place when the blacklist steps read them.
        /// </summary>
        protected IBlacklistProvider BlacklistProvider { get; set; }


        /// <summary>
        /// Provides file copying, directory copying, trailing-backslash normalization and the file
        /// date comparison used for icons.
        /// </summary>
        protected IFileFacade FileFacade { get; set; }


        protected ILogger Logger { get; }


        /// <summary>
        /// Receives the station-specific settings (SLIDA input, order production, auto
        /// postprocessing) and loads and stores the global emigration settings that all stations
        /// share.
        /// </summary>
        protected IFenterixCategorizedConfiguration Configuration { get; }


        /// <summary>
        /// Loads the site model at the start of the master steps and saves it, with the logo
        /// stream, at the end.
        /// </summary>
        protected ISiteManager SiteManager { get; set; }


        /// <summary>
        /// Entry point. Invalid arguments end the run after their errors are logged, before any
        /// file is touched. Exceptions raised inside the try, including those from steps that have
        /// no handler of their own, are logged and not rethrown, so a caller cannot tell success
        /// from failure by the outcome of this call.
        /// </summary>
        public void Run(string[] args)
        {
            Logger.Debug("-----------------------------------------------------------------------");
            Logger.Debug("[Run] Enter");
            Logger.Debug("-----------------------------------------------------------------------");
            try
            {
                string cmdLineArgNewSidexisPath;
                string cmdLineArgOldSidexisPath;
                string cmdLineArgMasterStation;
                string cmdLineArgPDataPath;
                // The four out values stay empty strings unless the method returns true, so
                // nothing below runs on partial input.
                if (!CheckArgumentsAndRetrieveValuesNeededForMigration(args, out cmdLineArgNewSidexisPath, out cmdLineArgOldSidexisPath,
                    out cmdLineArgMasterStation, out cmdLineArgPDataPath))
                {
                    return;
                }

                // The station whose machine name equals -masterstation, compared without regard to
                // case, runs the extra master-only migration steps. Every other station runs as a
                // client.
                var migrationType = System.Environment.MachineName.Equals(cmdLineArgMasterStation, StringComparison.CurrentCultureIgnoreCase)
                                    ? "Master"
                                    : "Client";
                // The machine name is logged next to the -masterstation value so that the master
                // or client choice can be checked in the log afterwards.
                Logger.Info($"[Run] Environment.MachineName = '{System.Environment.MachineName}'");
                // All three paths are normalized before any step runs. Every later Path.Combine
                // and FileFacade call builds on these stored values, not on the raw arguments.
                SidexisXgProgramPath = FileFacade.EnsurePostfixBackSlash(cmdLineArgOldSidexisPath);
                SidexisXgProgramPathSidexis4Subsystem = FileFacade.EnsurePostfixBackSlash(cmdLineArgNewSidexisPath);
                PDataPath = FileFacade.EnsurePostfixBackSlash(cmdLineArgPDataPath);
                Logger.Info("[Run] The following properties will be used:");
                Logger.Info($"[Run] SidexisXgProgramPath                  = '{SidexisXgProgramPath}'");
                Logger.Info($"[Run] SidexisXgProgramPathSidexis4Subsystem = '{SidexisXgProgramPathSidexis4Subsystem}'");
                Logger.Info($"[Run] PDataPath                             = '{PDataPath}'");
                Logger.Info($"[Run] migrationType                         = '{migrationType}'");
                // The lists must be loaded before RunMigration because three blacklist steps read
                // them. An exception here lands in the catch below, so no migration step runs at
                // all.
                BlacklistProvider.LoadLists();
                RunMigration(migrationType);
                Logger.Debug("-----------------------------------------------------------------------");
                Logger.Debug("[Run] Exit end");
                Logger.Debug("-----------------------------------------------------------------------");
            }
            catch (Exception exception)
            {
                Logger.Error("[Run] An exception was caught!", exception);
            }
        }


        /// <summary>
        /// Returns true only when each of the four keys was found with a non-empty value. Example:
        /// "-newsidexispath=C:\New", "-oldsidexispath=C:\Old", "-masterstation=PC1" and
        /// "-pdatapath=D:\PData" fill all four outputs. Four arguments in which one key appears
        /// twice leave another key empty, so the call fails at the second check.
        /// </summary>
        private bool CheckArgumentsAndRetrieveValuesNeededForMigration(string[] args, out string cmdLineArgNewSidexisPath, out string cmdLineArgOldSidexisPath,
                                                                       out string cmdLineArgMasterStation, out string cmdLineArgPDataPath)
        {
            // Every out parameter is assigned first, so each return path below leaves defined
            // empty values for the caller.
            cmdLineArgNewSidexisPath = string.Empty;
            cmdLineArgOldSidexisPath = string.Empty;
            cmdLineArgMasterStation = string.Empty;
            cmdLineArgPDataPath = string.Empty;
            // Exactly four arguments are required. With a null array, the foreach below that logs
            // them would throw, and that exception is caught in Run.
            if (args.IsNullOrEmpty() || !(args.Count() == 4)) // expected 4 arguments!
            {
                foreach (string arg in args)
                {
                    Logger.Info($"[Run] arg = '{arg}'");
                }
                Logger.Error("[Run] The commandline arguments are not valid (1). Migration will not be performed.");
                return false;
            }
            // The raw arguments are logged before parsing, so a rejected value can be traced in
            // the log.
            Logger.Info("[Run] The following commandline arguments were received:");
            foreach (string arg in args)
            {
                Logger.Info($"[Run] arg = '{arg}'");
            }
            foreach (string arg in args)
            {
                // Surrounding spaces and quotes are stripped, and Contains rather than StartsWith
                // is used, so the prefix may appear anywhere in the argument. Replace also removes
                // every occurrence of it from the value. A key given twice keeps its last value.
                string actualArg = arg.Trim().Trim('\"');
                // The branches are tested in this order, so an argument that contains two prefixes
                // is assigned only to the first key that matches. Example:
                // "\"-pdatapath=D:\PData\" " is trimmed to -pdatapath=D:\PData and yields
                // D:\PData.
                if (actualArg.Contains("-newsidexispath="))
                {
                    cmdLineArgNewSidexisPath = actualArg.Replace("-newsidexispath=", string.Empty);
                }
                else if (actualArg.Contains("-oldsidexispath="))
                {
                    cmdLineArgOldSidexisPath = actualArg.Replace("-oldsidexispath=", string.Empty);
                }
                else if (actualArg.Contains("-masterstation="))
                {
                    cmdLineArgMasterStation = actualArg.Replace("-masterstation=", string.Empty);
                }
                else if (actualArg.Contains("-pdatapath="))
                {
                    cmdLineArgPDataPath = actualArg.Replace("-pdatapath=", string.Empty);
                }
            }
            // ReSharper disable once MergeConditionalExpression
            if (cmdLineArgNewSidexisPath == string.Empty || cmdLineArgOldSidexisPath == string.Empty || cmdLineArgMasterStation == string.Empty || cmdLineArgPDataPath == string.Empty)
            {
                Logger.Error("[Run] The commandline arguments are not valid (3). Migration will not be performed.");
                return false;
            }
            return true;
        }


        /// <summary>
        /// Builds the full step list for the given type and then executes it. The master or client
        /// decision is fixed here, once, for the whole run.
        /// </summary>
        private void RunMigration(string migrationType)
        {
            Logger.Debug($"[RunMigration] Enter: parameter 'masterMigration' = '{migrationType}'");
            // The list is complete before the first step runs, so no step can add or skip later
            // steps.
            IEnumerable<Action> migrationActionList = PrepareMigrationActions(migrationType);
            RunMigrationActions(migrationActionList);
            Logger.Debug("[RunMigration] Exit end");
        }


        /// <summary>
        /// Invokes the steps one at a time, on the calling thread, in list order. Each step relies
        /// on the files or state left by the steps before it.
        /// </summary>
        private void RunMigrationActions(IEnumerable<Action> migrationActionList)
        {
            Logger.Debug("[RunMigrationActions] Enter");
            // An action that throws aborts all remaining actions; the copy steps have no try/catch
            // of their own, so a failed copy stops everything after it.
            foreach (Action migrationAction in migrationActionList)
            {
                migrationAction.Invoke();
            }
            Logger.Debug("[RunMigrationActions] Exit end");
        }


        /// <summary>
        /// Each method group is converted to an Action bound to this instance, so all steps share
        /// its properties and fields. There are seventeen common steps in a fixed order, plus seven
        /// master-only steps that are appended after them.
        /// </summary>
        private IEnumerable<Action> PrepareMigrationActions(string migrationType)
        {
            Logger.Debug("[PrepareMigrationActions] Enter");
            // This order matters: the copies must run first because every later step reads or
            // edits the files in the new installation. RemoveSiRoeCtl must follow
            // MigrateSlidaOutputSettings, and the ngmgm.xml blacklisting, customizing and icon
            // copy all work on the copied file.
            List<Action> migrationActionList = new List<Action>
            {
                CopySidexisIni,
                CopySifileDBIni,
                CopyPluginsXml,
                CopyNGMGMXml,
                CopyNGPIManIni,
                CopyLangDB,
                MigrateSlidaInputSettings,
                MigrateSlidaOutputSettings,
                RemoveSiRoeCtlSlidaPartnerFromS4Configuration,
                MigrateAutoPostprocessing,
                BlacklistPluginsXml,
                BlacklistNGMGMXml,
                CustomizeNGMGMXml,
                CopyNGMGMIcons,
                CustomizeNGPIManIni,
                CorrectLogPathInSidexisIni,
                MigrateQrSetupSettings
            };
            // Master-only steps depend on each other in this order: LoadSiteInformation fills
            // _siteModel before the tooth scheme, site information and serial number write into
            // it, and SaveSiteInformation persists it last. If the load fails, the later steps
            // throw on the null model and log errors.
            if (migrationType.Equals("Master"))
            {
                // The comparison is ordinal and case-sensitive, which matches because Run passes
                // exactly "Master" or "Client". BlacklistPluginsIni edits the shared plugins.ini
                // under PDataPath, so it runs only on the master.
                migrationActionList.Add(BlacklistPluginsIni);
                migrationActionList.Add(MigratePatientData);
                migrationActionList.Add(LoadSiteInformation);
                migrationActionList.Add(MigrateToothScheme);
                migrationActionList.Add(MigrateSiteInformation);
                migrationActionList.Add(MigrateSerialNumber);
                migrationActionList.Add(SaveSiteInformation);
            }
            Logger.Debug("[PrepareMigrationActions] Exit end");
            return migrationActionList;
        }


        #region Correct log path in Evvovik.ini
        /// <summary>
        /// Points the [DEBUG] log settings of the copied sidexis.ini at a fixed log file. The
        /// method has no existence check and no try/catch, so any exception from Load or Save
        /// propagates through RunMigrationActions and stops the steps that would follow.
        /// </summary>
        private void CorrectLogPathInSidexisIni()
        {
            string filePathSidexisIni = Path.Combine(SidexisXgProgramPathSidexis4Subsystem, "sidexis.ini");
            IniDocument sidexisIni = LoadSidexisIni(filePathSidexisIni);
            // The section is created when absent, so the two values below always have a section to
            // go into.
            IniSection sectionDebug = GetOrCreateDebugSection(sidexisIni);
            SetLoggingValues(sectionDebug);
            // This runs after the migration steps that read sidexis.ini; the log settings are
            // written to the copy in the new installation, and the old file is left unchanged.
            sidexisIni.Save(filePathSidexisIni);
        }


        /// <summary>
        /// Wraps creating and loading an IniDocument so that callers receive a filled document in a
        /// single call.
        /// </summary>
        private static IniDocument LoadSidexisIni(string filePathSidexisIni)
        {
            var sidexisIni = new IniDocument();
            sidexisIni.Load(filePathSidexisIni);
            return sidexisIni;
        }


        /// <summary>
        /// Returns the DEBUG section of the document, creating an empty one first if the document
        /// has none. A later Save writes the new section together with the values set in it.
        /// </summary>
        private static IniSection GetOrCreateDebugSection(IniDocument sidexisIni)
        {
            IniSection sectionDebug = sidexisIni.FindSection("DEBUG");
            if (sectionDebug == null)
            {
                // The section is looked up again after adding, so the instance returned is the one
                // held by the document.
                sidexisIni.Add(new IniSection("DEBUG"));
                sectionDebug = sidexisIni.FindSection("DEBUG");
            }
            return sectionDebug;
        }


        /// <summary>
        /// Builds the absolute log file path from the machine-wide common application data folder,
        /// a fixed chain of subfolders and the file name sidexisxg.log. The result does not depend
        /// on either installation directory.
        /// </summary>
        private static string GetFilePathSidexisXgLog()
        {
            // SpecialFolderOption.Create makes sure the common application data folder exists
            // before the path is built.
            string logPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData, Environment.SpecialFolderOption.Create);
            logPath = Path.Combine(logPath, "Evvovik", "Log", "Sidexis4", "sidexisxg.log");
            return logPath;
        }


        /// <summary>
        /// Writes two keys: LogFile, set to the path from GetFilePathSidexisXgLog, and LogFileOn,
        /// set to "1". The caller saves the document afterwards.
        /// </summary>
        private static void SetLoggingValues(IniSection sectionDebug)
        {
            sectionDebug.SetValue("LogFile", GetFilePathSidexisXgLog());
            sectionDebug.SetValue("LogFileOn", "1");
        }
        #endregion


        #region Migrate site information
        /// <summary>
        /// Its catch only logs, so a failed load leaves _siteModel as it was, which is null on a
        /// first run. The master steps that follow then fail inside their own handlers.
        /// </summary>
        private void LoadSiteInformation()
        {
            try
            {
                Logger.Debug("[LoadSiteInformation] Enter");
                _siteModel = SiteManager.LoadConfiguration();
            }
            catch (Exception exception)
            {
                Logger.Error("[LoadSiteInformation] An exception was caught during migration task!", exception);
            }
            Logger.Debug("[LoadSiteInformation] Exit end");
        }


        /// <summary>
        /// Persists the site model and the optional logo stream in one call. A failure is only
        /// logged; it is the last step in the list, so nothing runs after it either way.
        /// </summary>
        private void SaveSiteInformation()
        {
            try
            {
                Logger.Debug("[SaveSiteInformation] Enter");
                // _memoryStream stays null when no logo file was found, and the site manager
                // receives that null stream.
                SiteManager.SaveConfiguration(_siteModel, _memoryStream);
                Logger.Debug("[SaveSiteInformation] Exit end");
            }
            catch (Exception exception)
            {
                Logger.Error("[SaveSiteInformation] An exception was caught during migration task!", exception);
            }
            Logger.Debug("[SaveSiteInformation] Enter");
        }


        /// <summary>
        /// Reads the site name from [INSTALL] Site of the copied sidexis.ini, looks that site up in
        /// PDataPath\Settings\sites.xml and copies its address fields into _siteModel. It also
        /// loads the logo file, if one exists, into _memoryStream. Any failure, including a null
        /// _siteModel, is logged by the catch at the end.
        /// </summary>
        private void MigrateSiteInformation()
        {
            Logger.Debug("[MigrateSiteInformation] Enter");
            try
            {
                string filePathSidexisIni = Path.Combine(SidexisXgProgramPathSidexis4Subsystem, "sidexis.ini");
                if (!File.Exists(filePathSidexisIni))
                {
                    Logger.Error($"[MigrateSiteInformation] Sidexis.ini '{filePathSidexisIni}' could not be found. Migration task will not be performed.");
                    return;
                }
                var sidexisIniDocument = new IniDocument();
                sidexisIniDocument.Load(filePathSidexisIni);
                // The site name comes from the sidexis.ini that was copied into the new
                // installation; without it the site model keeps the values it was loaded with.
                string nameOfCurrentSiteConfiguration = ReadSingleValueWithDefault(sidexisIniDocument, "INSTALL", "Site", string.Empty);
                if (string.IsNullOrEmpty(nameOfCurrentSiteConfiguration))
                {
                    Logger.Error("[MigrateSiteInformation] Name of current site configuration is empty. Migration task will not be performed.");
                    return;
                }
                Logger.Info($"[MigrateSiteInformation] Name of current site configuration is '{nameOfCurrentSiteConfiguration}'");

                // These are the fallback values used when sites.xml or the site entry is missing:
                // the name taken from sidexis.ini, empty address fields and a default FORMAT
                // template.
                string newNAME = nameOfCurrentSiteConfiguration;
                string newADDNAME = string.Empty;
                string newSTREET = string.Empty;
                string newZIP = string.Empty;
                string newCITY = string.Empty;
                string newCOUNTRY = string.Empty;
                string newTELEPHONE = string.Empty;
                string newFAX = string.Empty;
                string newEMAIL = string.Empty;
                string newWEB = string.Empty;
                string newLOGO = string.Empty;
                string newFORMAT = "[NAME][CRLF][STREET][CRLF][ZIP] [CITY][CRLF][EMAIL]"; // default value
                // Example: PDataPath "D:\PData\" gives "D:\PData\Settings\sites.xml".
                string filePathSitesXml = Path.Combine(PDataPath, "Settings", "sites.xml");
                if (File.Exists(filePathSitesXml))
                {
                    XmlNode siteConfiguration = GetSiteConfigurationFromSitesXml(filePathSitesXml, nameOfCurrentSiteConfiguration);
                    if (siteConfiguration != null)
                    {
                        newNAME = GetXmlNodeValue(siteConfiguration, "NAME");
                        newADDNAME = GetXmlNodeValue(siteConfiguration, "ADDNAME");
                        newSTREET = GetXmlNodeValue(siteConfiguration, "STREET");
                        newZIP = GetXmlNodeValue(siteConfiguration, "ZIP");
                        newCITY = GetXmlNodeValue(siteConfiguration, "CITY");
                        newCOUNTRY = GetXmlNodeValue(siteConfiguration, "COUNTRY");
                        newTELEPHONE = GetXmlNodeValue(siteConfiguration, "TELEPHONE");
                        newFAX = GetXmlNodeValue(siteConfiguration, "FAX");
                        newEMAIL = GetXmlNodeValue(siteConfiguration, "EMAIL");
                        newWEB = GetXmlNodeValue(siteConfiguration, "WEB");
                        newLOGO = GetXmlNodeValue(siteConfiguration, "LOGO");
                        // When sites.xml has the site, every field is replaced, and a missing
                        // child element becomes an empty string. That includes NAME and FORMAT, so
                        // the defaults set above are also overwritten with empty values.
                        newFORMAT = GetXmlNodeValue(siteConfiguration, "FORMAT");
                    }
                    else
                    {
                        Logger.Warn($"[MigrateSiteInformation] Could not get site configuation from sites.xml '{filePathSitesXml}'. Creating site configuration model with name '{nameOfCurrentSiteConfiguration}' only.");
                    }
                }
                else
                {
                    Logger.Warn($"[MigrateSiteInformation] Sites.xml '{filePathSitesXml}' could not be found. Creating site configuration model with name '{nameOfCurrentSiteConfiguration}' only.");
                }
                // The fields are written whether they came from sites.xml or from the fallback
                // values, so previously stored site address data is replaced in both cases.
                _siteModel.Name = newNAME;
                _siteModel.AdditionalInfo = newADDNAME;
                _siteModel.Street = newSTREET;
                _siteModel.Zip = newZIP;
                _siteModel.City = newCITY;
                _siteModel.Country = newCOUNTRY;
                _siteModel.Phone = newTELEPHONE;
                _siteModel.Fax = newFAX;
                _siteModel.EMail = newEMAIL;
                _siteModel.WebAddress = newWEB;
                _siteModel.Format = newFORMAT;
                // An empty LOGO combines to the Settings directory itself, which File.Exists
                // reports as absent, so no logo is set.
                string filePathLogo = Path.Combine(PDataPath, "Settings", newLOGO);
                if (File.Exists(filePathLogo))
                {
                    _siteModel.LogoFilename = newLOGO;
                    byte[] buffer = File.ReadAllBytes(filePathLogo);
                    // The whole file is read into memory, so the stream does not depend on the
                    // file still being there when SaveSiteInformation runs later. It is created at
                    // position zero.
                    _memoryStream = new MemoryStream(buffer);
                }

                Logger.Info("[MigrateSiteInformation] The following site information was found and will be migrated:");
                Logger.Info($"[MigrateSiteInformation] NAME      = '{newNAME}'");
                Logger.Info($"[MigrateSiteInformation] ADDNAME   = '{newADDNAME}'");
                Logger.Info($"[MigrateSiteInformation] STREET    = '{newSTREET}'");
                Logger.Info($"[MigrateSiteInformation] ZIP       = '{newZIP}'");
                Logger.Info($"[MigrateSiteInformation] CITY      = '{newCITY}'");
                Logger.Info($"[MigrateSiteInformation] COUNTRY   = '{newCOUNTRY}'");
                Logger.Info($"[MigrateSiteInformation] TELEPHONE = '{newTELEPHONE}'");
                Logger.Info($"[MigrateSiteInformation] FAX       = '{newFAX}'");
                Logger.Info($"[MigrateSiteInformation] EMAIL     = '{newEMAIL}'");
                Logger.Info($"[MigrateSiteInformation] WEB       = '{newWEB}'");
                Logger.Info($"[MigrateSiteInformation] LOGO      = '{newLOGO}'");
                Logger.Info($"[MigrateSiteInformation] FORMAT    = '{newFORMAT}'");
            }
            catch (Exception exception)
            {
                Logger.Error("[MigrateSiteInformation] An exception was caught during migration task!", exception);
            }
            Logger.Debug("[MigrateSiteInformation] Exit end");
        }


        /// <summary>
        /// Chooses how to pick the SITE element: by exact name when the name has visible
        /// characters, and otherwise by falling back to the first SITE that has a usable name.
        /// </summary>
        private XmlNode GetSiteConfigurationFromSitesXml(string filePathSitesXml, string nameOfCurrentSiteConfiguration)
        {
            XmlNode result;
            // The name is already checked as non-empty by the caller, so only a whitespace-only
            // name takes the alternative path.
            if (nameOfCurrentSiteConfiguration.IsNotNullOrEmpty() && nameOfCurrentSiteConfiguration.IsNotNullOrWhiteSpace())
            {
                result = GetCurrentSiteConfiguration(filePathSitesXml, nameOfCurrentSiteConfiguration);
            }
            else
            {
                result = GetAlternativeSiteConfiguration(filePathSitesXml);
            }
            return result;
        }


        /// <summary>
        /// Loads sites.xml and returns the first /SITES/SITE element that has a NAME child whose
        /// text equals the name exactly, with case and surrounding spaces counting. It returns null
        /// when there is no such element. Setting XmlResolver to null stops the document from
        /// resolving external resources while it loads.
        /// </summary>
        private XmlNode GetCurrentSiteConfiguration(string filePathSitesXml, string nameOfCurrentSiteConfiguration)
        {
            Logger.Info($"[GetCurrentSiteConfiguration] Trying to get current site configuration '{nameOfCurrentSiteConfiguration}' from sites.xml '{filePathSitesXml}'.");
            var sitesXmlDocument = new XmlDocument { XmlResolver = null };
            sitesXmlDocument.Load(filePathSitesXml);
            XmlNode siteConfiguration = sitesXmlDocument.SelectNodes("/SITES/SITE")
                .Cast<XmlNode>()
                .FirstOrDefault(site => site.SelectNodes("NAME").Cast<XmlNode>().Any(nameNode => nameNode.InnerText == nameOfCurrentSiteConfiguration));
            if (siteConfiguration == null)
            {
                Logger.Error($"[GetCurrentSiteConfiguration] The name of the current site configuration '{nameOfCurrentSiteConfiguration}' could not be found in sites.xml '{filePathSitesXml}'.");
            }
            Logger.Info("[GetCurrentSiteConfiguration] Exit end");
            return siteConfiguration;
        }


        /// <summary>
        /// Returns the first SITE, in document order, that has a direct NAME child with visible
        /// text, or null when no SITE qualifies.
        /// </summary>
        private XmlNode GetAlternativeSiteConfiguration(string filePathSitesXml)
        {
            Logger.Warn("[GetAlternativeSiteConfiguration] Trying to get an alternative site configuration.");
            var sitesXmlDocument = new XmlDocument { XmlResolver = null };
            sitesXmlDocument.Load(filePathSitesXml);
            XmlNodeList sites = sitesXmlDocument.SelectNodes("/SITES/SITE");
            XmlNode siteConfiguration = null;
            foreach (XmlNode site in sites)
            {
                if (site.ChildNodes.Cast<XmlNode>().Any(childNode => childNode.Name.Equals("NAME") && childNode.InnerText.IsNotNullOrEmpty() && childNode.InnerText.IsNotNullOrWhiteSpace()))
                {
                    siteConfiguration = site;
                    break; // take the first matching entry, which is good enough.
                }
            }
            if (siteConfiguration == null)
            {
                Logger.Error($"[GetAlternativeSiteConfiguration] Could not find an alternative site configuration in sites.xml '{filePathSitesXml}'.");
            }
            Logger.Info("[GetAlternativeSiteConfiguration] Exit end");
            return siteConfiguration;
        }


        /// <summary>
        /// Reads the first child element with the given name, relative to the site node, and
        /// returns its InnerText. InnerText includes the text of any nested elements. A missing
        /// element gives the default. Example: &lt;CITY&gt;Berlin&lt;/CITY&gt; with name "CITY"
        /// gives "Berlin", and a site without CITY gives "".
        /// </summary>
        private string GetXmlNodeValue(XmlNode site, string name, string defaultValue = "")
        {
            if (site == null)
            {
                return defaultValue;
            }
            XmlNode valueAsXmlNode = site.SelectSingleNode(name);
            return valueAsXmlNode == null ? defaultValue : valueAsXmlNode.InnerText;
        }
        #endregion


        #region Migrate serial number
        /// <summary>
        /// Takes the SERIALNUMBER token from [CLIENT] Aufruf in PDataPath\Setup\Sidexis\setup.ini
        /// and stores its value in _siteModel.SerialNumber. This step does not save the model;
        /// SaveSiteInformation does that later.
        /// </summary>
        private void MigrateSerialNumber()
        {
            Logger.Debug("[MigrateSerialNumber] Enter");
            try
            {
                string directoryPath = Path.Combine(PDataPath, "Setup\\Sidexis");
                string filePathSetupIni = Path.Combine(directoryPath, "setup.ini");
                if (!File.Exists(filePathSetupIni))
                {
                    Logger.Error($"[MigrateSerialNumber] Setup.ini '{filePathSetupIni}' could not be found. Migration task will not be performed.");
                    return;
                }
                var setupIni = new IniDocument();
                setupIni.Load(filePathSetupIni);
                // ReadSingleValue throws when the key is absent; that is handled by the catch of
                // this method.
                string calls = setupIni.ReadSingleValue("CLIENT", "Aufruf");
                // The Aufruf value is split on single spaces, and the first token starting with
                // SERIALNUMBER is taken. Example: "x.exe SERIALNUMBER=123 -y" gives "123". A token
                // like "SERIALNUMBERX" passes the filter but keeps its text after Replace.
                string[] callFragments = calls.Split(' ');
                string serialnumber = string.Empty;
                foreach (string callFragment in callFragments.Where(valueFragment => valueFragment.StartsWith("SERIALNUMBER")))
                {
                    serialnumber = callFragment;
                    break;
                }
                if (serialnumber == string.Empty)
                {
                    Logger.Error($"[MigrateSerialNumber] Could not find serialnumber in setup.ini '{filePathSetupIni}'. Migration task could not be performed.");
                    return;
                }
                // Replace removes every occurrence of the prefix. A lone token "SERIALNUMBER="
                // becomes empty and is rejected by the check below.
                serialnumber = serialnumber.Replace("SERIALNUMBER=", string.Empty);
                if (serialnumber == string.Empty)
                {
                    Logger.Error($"[MigrateSerialNumber] Could not find serialnumber in setup.ini '{filePathSetupIni}'. Migration task could not be performed.");
                    return;
                }
                // This is the only write to the model in this step. A null _siteModel throws here,
                // and the catch logs it.
                _siteModel.SerialNumber = serialnumber;
                Logger.Info($"[MigrateSerialNumber] The following value was found: Serialnumber = '{serialnumber}'");
                Logger.Info("[MigrateSerialNumber] This value was saved to siteConfiguration.SerialNumber.");
                Logger.Debug("[MigrateSerialNumber] Exit end");
            }
            catch (Exception exception)
            {
                Logger.Error("[MigrateSerialNumber] An exception was caught during migration task!", exception);
            }
        }
        #endregion

        #region Autopost
        /// <summary>
        /// Reads the whole [Autopost] section of the copied sidexis.ini, turns it into items for
        /// the four image types and hands a new AutoPostprocessingConfiguration to the
        /// station-specific store.
        /// </summary>
        private void MigrateAutoPostprocessing()
        {
            Logger.Debug("[MigrateAutoPostprocessing] Enter");
            try
            {
                string sidexisIni = Path.Combine(SidexisXgProgramPathSidexis4Subsystem, "sidexis.ini");
                if (!File.Exists(sidexisIni))
                {
                    Logger.Error($"[MigrateAutoPostprocessing] Sidexis.ini '{sidexisIni}' could not be found. Migration task will not be performed.");
                    return;
                }
                var sidexisIniDocument = new IniDocument();
                sidexisIniDocument.Load(sidexisIni);
                // Each image type gets an item only when InitializeFromIni accepts the section
                // text, so an Autopost section without any type stores an empty list.
                string sectionAutopost = ReadCompleteSectionWithDefault(sidexisIniDocument, "Autopost", string.Empty);
                // A missing section also arrives here as an empty string, because the helper
                // returns the empty default instead of throwing.
                if (sectionAutopost.IsNullOrEmpty())
                {
                    Logger.Warn("[MigrateAutoPostprocessing] Could not read autopost section from sidexis ini. => Exit");
                    return;
                }
                List<AutoPostprocessingConfigurationItem> autoPostprocessingConfigurationItems = CreateAutoPostprocConfigItems(sectionAutopost);
                AutoPostprocessingConfiguration autoPostprocessingConfiguration = new AutoPostprocessingConfiguration
                {
                    Items = autoPostprocessingConfigurationItems
                };
                Configuration.StoreStationSpecificConfigurationFor(autoPostprocessingConfiguration);
                Logger.Debug("[MigrateAutoPostprocessing] Exit end");
            }
            catch (Exception exception)
            {
                Logger.Error("[MigrateAutoPostprocessing] An exception was caught during migration task!", exception);
            }
        }


        /// <summary>
        /// The order XI, XP, XC, XS fixes the order of the stored items.
        /// </summary>
        private List<AutoPostprocessingConfigurationItem> CreateAutoPostprocConfigItems(string sectionAutopost)
        {
            // Every item receives the same full section text. Only the items whose
            // InitializeFromIni returns true are kept, so the list holds between zero and four
            // items.
            var items = new List<AutoPostprocessingConfigurationItem>();
            var xiItem = new AutoPostprocessingConfigurationItem("XI");
            if (xiItem.InitializeFromIni(sectionAutopost)) items.Add(xiItem);
            var xpItem = new AutoPostprocessingConfigurationItem("XP");
            if (xpItem.InitializeFromIni(sectionAutopost)) items.Add(xpItem);
            var xcItem = new AutoPostprocessingConfigurationItem("XC");
            if (xcItem.InitializeFromIni(sectionAutopost)) items.Add(xcItem);
            var xsItem = new AutoPostprocessingConfigurationItem("XS");
            if (xsItem.InitializeFromIni(sectionAutopost)) items.Add(xsItem);
            return items;
        }
        #endregion

        #region Copy files
        /// <summary>
        /// Copies Media\1031\ngmgm.xml from the old to the new installation. The later blacklist,
        /// customize and icon steps all edit or read this copy. There is no try/catch here, so a
        /// failed copy propagates to Run.
        /// </summary>
        private void CopyNGMGMXml()
        {
            Logger.Debug("[CopyNGMGMXml] Enter");
            string sourceDir = FileFacade.EnsurePostfixBackSlash(Path.Combine(SidexisXgProgramPath, "Media\\1031"));
            string destinationDir = FileFacade.EnsurePostfixBackSlash(Path.Combine(SidexisXgProgramPathSidexis4Subsystem, "Media\\1031"));
            FileFacade.CopyFile(sourceDir, destinationDir, "ngmgm.xml");
            Logger.Debug("[CopyNGMGMXml] Exit end");
        }


        /// <summary>
        /// Copies the icon files named by the ICON elements of the new ngmgm.xml from the old
        /// Media\1031 directory. It runs after blacklisting and customizing, so only icons of the
        /// items that remain, plus the added ConstancyTest item, are considered.
        /// </summary>
        private void CopyNGMGMIcons()
        {
            Logger.Debug("[CopyNGMGMIcons] Enter");
            try
            {
                string sourceDir = FileFacade.EnsurePostfixBackSlash(Path.Combine(SidexisXgProgramPath, "Media\\1031"));
                string destinationDir = FileFacade.EnsurePostfixBackSlash(Path.Combine(SidexisXgProgramPathSidexis4Subsystem, "Media\\1031"));
                string destinationFile = Path.Combine(destinationDir, "ngmgm.xml");
                if (!File.Exists(destinationFile))
                {
                    Logger.Error($"[CopyNGMGMIcons] The ngmgm.xml '{destinationFile}' could not be found. Copying of icons will not be performed.");
                    return;
                }
                var xmlDocument = new XmlDocument { XmlResolver = null };
                xmlDocument.Load(destinationFile);
                // The XPath is absolute from the root ITEMS element, so an ICON nested any deeper
                // than ITEMS/ITEM/ICON is not matched.
                XmlNodeList iconNodes = xmlDocument.SelectNodes("/ITEMS/ITEM/ICON");
                if (iconNodes == null)
                {
                    Logger.Warn("[CopyNGMGMIcons] Could not find xml nodes with xpath '/ITEMS/ITEM/ICON'. Copying of icons will not be performed.");
                    return;
                }
                foreach (XmlNode iconNode in iconNodes)
                {
                    string fileName = iconNode.InnerText;
                    // An ICON holding an absolute path that already exists is left alone. Relative
                    // names are resolved against the old and new Media\1031 directories.
                    if (File.Exists(fileName))
                    {
                        continue;
                    }
                    // Example: ICON "scan.png" resolves to <old>\Media\1031\scan.png as the source
                    // and <new>\Media\1031\scan.png as the destination.
                    string sourceFileName = Path.Combine(sourceDir, fileName);
                    string destinationFileName = Path.Combine(destinationDir, fileName);
                    // If image doesn't exist in source then don't do anything
                    if (!File.Exists(sourceFileName))
                    {
                        continue;
                    }
                    // If image exists in destination, then only copy it if it is newer 
                    if (File.Exists(destinationFileName))
                    {
                        // Only an icon whose source is newer, according to CompareFileDate,
                        // replaces an existing destination icon.
                        if (!FileFacade.CompareFileDate(sourceFileName, destinationFileName))
                        {
                            continue;
                        }
                    }
                    // The copy is made by directory and file name, so it lands at
                    // destinationFileName as computed above.
                    FileFacade.CopyFile(sourceDir, destinationDir, fileName);
                }
            }
            catch (Exception exception)
            {
                Logger.Error("[CopyNGMGMIcons] An exception was caught during migration task!", exception);
            }
            Logger.Debug("[CopyNGMGMIcons] Exit end");
        }


        /// <summary>
        /// Copies ngpiman.ini between the two installation roots. CustomizeNGPIManIni edits the
        /// copy later in the run. This step has no try/catch.
        /// </summary>
        private void CopyNGPIManIni()
        {
            Logger.Debug("[CopyNGPIManIni] Enter");
            FileFacade.CopyFile(SidexisXgProgramPath, SidexisXgProgramPathSidexis4Subsystem, "ngpiman.ini");
            Logger.Debug("[CopyNGPIManIni] Exit end");
        }


        /// <summary>
        /// Copies the !langdb directory of the old installation into the new one through
        /// FileFacade.CopyDirectory, passing true, an empty list for the copied paths and an empty
        /// replacement map.
        /// </summary>
        private void CopyLangDB()
        {
            Logger.Debug("[CopyLangDB] Enter");
            string sourceDir = FileFacade.EnsurePostfixBackSlash(Path.Combine(SidexisXgProgramPath, "!langdb"));
            string destinationDir = FileFacade.EnsurePostfixBackSlash(Path.Combine(SidexisXgProgramPathSidexis4Subsystem, "!langdb"));
            var copiedFilePaths = new List<string>();
            var emptyReplacements = new Dictionary<string, string>();
            FileFacade.CopyDirectory(sourceDir, destinationDir, true, copiedFilePaths, emptyReplacements);
            Logger.Debug("[CopyLangDB] Exit end");
        }


        /// <summary>
        /// Copies plugins.xml between the two installation roots. BlacklistPluginsXml removes
        /// entries from this copy later, and CustomizeNGPIManIni points the Datafile key at it.
        /// </summary>
        private void CopyPluginsXml()
        {
            Logger.Debug("[CopyPluginsXml] Enter");
            FileFacade.CopyFile(SidexisXgProgramPath, SidexisXgProgramPathSidexis4Subsystem, "plugins.xml");
            Logger.Debug("[CopyPluginsXml] Exit end");
        }


        /// <summary>
        /// Copies the old sifiledb.ini over the new one while keeping the new file's [Location]
        /// ODBCSrc. The SLIDA, order production and emigration steps all read this copy later.
        /// </summary>
        private void CopySifileDBIni()
        {
            Logger.Debug("[CopySifileDBIni] Enter");
            var destinationPathSifileDbIni = Path.Combine(SidexisXgProgramPathSidexis4Subsystem, "sifiledb.ini");
            // The existing ODBCSrc of the new installation is captured before the old sifiledb.ini
            // overwrites it and is written back afterwards, so the destination's database source
            // survives the copy. If the destination had no file, the copied value is kept
            // unchanged.
            var checkForExistenceValue = File.Exists(destinationPathSifileDbIni);
            string asiIp = string.Empty;
            if (checkForExistenceValue)
            {
                var documentSifileDbIni = new IniDocument();
                documentSifileDbIni.Load(destinationPathSifileDbIni);
                // When the key is missing, the empty default is written back, which clears ODBCSrc
                // in the copied file.
                asiIp = ReadSingleValueWithDefault(documentSifileDbIni, "Location", "ODBCSrc", string.Empty);
            }
            // The copy is made after the value was captured and before it is written back.
            // Reversing these steps would lose the destination's own value.
            FileFacade.CopyFile(SidexisXgProgramPath, SidexisXgProgramPathSidexis4Subsystem, "sifiledb.ini");
            if (checkForExistenceValue)
            {
                var documentSifileDbIni = new IniDocument();
                documentSifileDbIni.Load(destinationPathSifileDbIni);
                // The merged file is reloaded from disk so that only ODBCSrc differs from the old
                // file that was just copied.
                documentSifileDbIni.WriteSingleValue("Location", "ODBCSrc", asiIp);
                documentSifileDbIni.Save(destinationPathSifileDbIni);
            }
            Logger.Debug("[CopySifileDBIni] Exit end");
        }


        private void CopySidexisIni()
        {
            Logger.Debug("[CopySidexisIni] Enter");
            FileFacade.CopyFile(SidexisXgProgramPath, SidexisXgProgramPathSidexis4Subsystem, "sidexis.ini");
            Logger.Debug("[CopySidexisIni] Exit end");
        }
        #endregion

        /// <summary>
        /// Removes every plugin element of the new plugins.xml whose clsid parses to a GUID on the
        /// blacklist. Guid equality compares values, not text, so "{A1...}" and "a1..." match the
        /// same entry.
        /// </summary>
        private void BlacklistPluginsXml()
        {
            Logger.Debug("[BlacklistPluginsXml] Enter");
            try
            {
                string filePathPluginsXml = Path.Combine(SidexisXgProgramPathSidexis4Subsystem, "plugins.xml");
                if (!File.Exists(filePathPluginsXml))
                {
                    Logger.Error($"[BlacklistPluginsXml] The plugins.xml '{filePathPluginsXml}' could not be found. Blacklisting will not be performed.");
                    return;
                }
                var pluginsXmlDocument = new XmlDocument { XmlResolver = null };
                pluginsXmlDocument.Load(filePathPluginsXml);
                // The plugin list is selected before the /plugins check. A document without a
                // /plugins root returns before this list is used.
                XmlNodeList pluginsNodeList = pluginsXmlDocument.SelectNodes("/plugins/plugin");
                XmlNode pluginsNode = pluginsXmlDocument.SelectSingleNode("/plugins");
                if (pluginsNode == null)
                {
                    Logger.Error("[BlacklistPluginsXml] An error occurred while reading the plugins.xml. Unable to locate necessary xml nodes.");
                    return;
                }
                var removedPlugins = new List<Guid>();
                foreach (XmlNode pluginNode in pluginsNodeList.Cast<XmlNode>().ToList())
                {
                    XmlNode clsidNode = pluginNode.SelectSingleNode("clsid");
                    // A plugin element without a clsid child is kept as it is.
                    if (clsidNode == null)
                    {
                        continue;
                    }
                    string uppercaseText = clsidNode.InnerText.ToUpper();
                    // Guid.Parse throws on a malformed clsid, which aborts the whole step before
                    // Save, so no plugin is removed from the file.
                    var pluginGuid = Guid.Parse(uppercaseText);
                    foreach (Guid entry in BlacklistProvider.Guids.Where(entry => entry.Equals(pluginGuid)))
                    {
                        // Removing from the parent while iterating is possible because the selected
                        // nodes are copied into a list first.
                        pluginsNode.RemoveChild(pluginNode);
                        removedPlugins.Add(pluginGuid);
                        break; // GUID found in blacklisted entries, so there is no need to continue searching. Jump out.
                    }
                }
                // The file is saved even when no plugin was removed.
                pluginsXmlDocument.Save(filePathPluginsXml);
                var numberOfRemovedEntries = removedPlugins.Count;
                if (numberOfRemovedEntries > 0)
                {
                    Logger.Info($"[BlacklistPluginsXml] The following '{numberOfRemovedEntries}' plugins were removed:");
                    foreach (Guid removedPlugin in removedPlugins)
                    {
                        Logger.Info($"[BlacklistPluginsXml] '{removedPlugin}'");
                    }
                }
                else
                {
                    Logger.Info("[BlacklistPluginsXml] No plugins were removed.");
                }
                Logger.Debug("[BlacklistPluginsXml] Exit end");
            }
            catch (Exception exception)
            {
                Logger.Error("[BlacklistPluginsXml] An exception was caught during migration task!", exception);
            }
        }


        /// <summary>
        /// Removes whole sections of PDataPath\plugins.ini whose names are blacklisted GUIDs. It
        /// runs only on the master, because that file is shared and not per installation.
        /// </summary>
        private void BlacklistPluginsIni()
        {
            Logger.Debug("[BlacklistPluginsIni] Enter");
            try
            {
                string filePathPluginsIni = Path.Combine(PDataPath, "plugins.ini");
                if (!File.Exists(filePathPluginsIni))
                {
                    Logger.Error($"[BlacklistPluginsIni] The plugins.ini '{filePathPluginsIni}' could not be found. Blacklisting will not be performed.");
                    return;
                }
                var pluginsIniDocument = new IniDocument();
                var removedSectionNames = new List<string>();
                pluginsIniDocument.Load(filePathPluginsIni);
                foreach (string sectionName in pluginsIniDocument.SectionNames)
                {
                    // Every section name must be a GUID. A single non-GUID section throws and
                    // leaves plugins.ini unchanged.
                    var sectionNameAsGuid = Guid.Parse(sectionName);
                    foreach (Guid entry in BlacklistProvider.Guids.Where(entry => entry.Equals(sectionNameAsGuid)))
                    {
                        // The loop runs over SectionNames while sections are being removed;
                        // whether that enumeration tolerates the change depends on IniDocument.
                        pluginsIniDocument.RemoveCompleteSection(sectionName);
                        removedSectionNames.Add(sectionName);
                        break; // GUID found in blacklisted entries, so there is no need to continue searching. Jump out.
                    }
                }
                // Saved unconditionally. With nothing removed, the file is rewritten with its
                // loaded content.
                pluginsIniDocument.Save(filePathPluginsIni);
                var numberOfRemovedSections = removedSectionNames.Count;
                if (numberOfRemovedSections > 0)
                {
                    Logger.Info($"[BlacklistPluginsIni] The following '{numberOfRemovedSections}' sections were removed:");
                    foreach (string removedSectionName in removedSectionNames)
                    {
                        Logger.Info($"[BlacklistPluginsIni] '{removedSectionName}'");
                    }
                }
                Logger.Debug("[BlacklistPluginsIni] Exit end");
            }
            catch (Exception exception)
            {
                Logger.Error("[BlacklistPluginsIni] An exception was caught during migration task!", exception);
            }
        }


        /// <summary>
        /// Removes each ITEM of the new ngmgm.xml whose CMDLINE mentions a blacklisted program.
        /// Items without a CMDLINE stay. The file is saved even when nothing was removed.
        /// </summary>
        private void BlacklistNGMGMXml()
        {
            Logger.Debug("[BlacklistNGMGMXml] Enter");
            try
            {
                string sourceDir = Path.Combine(SidexisXgProgramPathSidexis4Subsystem, "Media\\1031\\");
                string destinationFile = Path.Combine(sourceDir, "ngmgm.xml");
                if (!File.Exists(destinationFile))
                {
                    Logger.Error($"[BlacklistNGMGMXml] The ngmgm.xml '{destinationFile}' could not be found. Blacklisting will not be performed.");
                    return;
                }
                // The text is repaired on disk first, because the XmlDocument below loads from the
                // file, not from a string.
                FixInvalidCharacterInNGMGMXml(destinationFile);
                var xmlDocument = new XmlDocument { XmlResolver = null };
                xmlDocument.Load(destinationFile);
                XmlNodeList itemNodeList = xmlDocument.SelectNodes("/ITEMS/ITEM");
                XmlNode itemsNode = xmlDocument.SelectSingleNode("/ITEMS");
                if (itemsNode == null)
                {
                    Logger.Error("[BlacklistNGMGMXml] An error occurred while reading the ngmgm.xml. Unable to locate necessary xml nodes.");
                    return;
                }
                var removedEntries = new List<string>();
                // The node list is copied into a List first, so removing items from ITEMS does not
                // disturb the loop.
                foreach (XmlNode itemNode in itemNodeList.Cast<XmlNode>().ToList())
                {
                    XmlNode cmdlineNode = itemNode.SelectSingleNode("CMDLINE");
                    if (cmdlineNode == null)
                    {
                        continue;
                    }
                    if (!ItemIsInProgramBlacklist(cmdlineNode.InnerText))
                    {
                        continue;
                    }
                    // Each item is visited only once and removed at most once. The logged list
                    // records the CMDLINE text of each item removed.
                    itemsNode.RemoveChild(itemNode);
                    removedEntries.Add(cmdlineNode.InnerText);
                }
                xmlDocument.Save(destinationFile);
                var numberOfRemovedEntries = removedEntries.Count;
                if (numberOfRemovedEntries > 0)
                {
                    Logger.Info($"[BlacklistNGMGMXml] The following '{numberOfRemovedEntries}' items were removed:");
                    foreach (string cmdlineValue in removedEntries)
                    {
                        Logger.Info($"[BlacklistNGMGMXml] '{cmdlineValue}'");
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Error("[BlacklistNGMGMXml] An exception was caught during migration task!", exception);
            }
            Logger.Debug("[BlacklistNGMGMXml] Exit end");
        }


        /// <summary>
        /// Returns true on the first blacklisted program found anywhere in the command line.
        /// Example: the CMDLINE "C:\Tools\Viewer.EXE -x" matches the program "viewer.exe". Both
        /// sides are upper-cased with the current culture.
        /// </summary>
        private bool ItemIsInProgramBlacklist(string cmdLineValue)
        {
            // Matching is a case-insensitive substring test, so a program name matches anywhere in
            // the command line, including inside paths.
            string uppercaseValue = cmdLineValue.ToUpper();
            foreach (string program in BlacklistProvider.Programs)
            {
                string uppercaseProgram = program.ToUpper();
                if (uppercaseValue.Contains(uppercaseProgram))
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Makes three edits to the new ngmgm.xml: it adds switches to SiXABCon, resolves the ASTRA
        /// executable path, and adds or rewrites the ConstancyTest item. The file is saved only if
        /// at least one edit set madeChanges.
        /// </summary>
        private void CustomizeNGMGMXml()
        {
            Logger.Debug("[CustomizeNGMGMXml] Enter");
            try
            {
                var madeChanges = false;
                string sourceDir = Path.Combine(SidexisXgProgramPathSidexis4Subsystem, "Media\\1031\\");
                string filePathNGMGMXml = Path.Combine(sourceDir, "ngmgm.xml");
                if (!File.Exists(filePathNGMGMXml))
                {
                    Logger.Error($"[CustomizeNGMGMXml] The ngmgm.xml '{filePathNGMGMXml}' could not be found. Customization will not be performed.");
                    return;
                }
                // The text is fixed before loading, because a processing instruction named
                // "xml:stylesheet" is rejected by XmlDocument.Load.
                FixInvalidCharacterInNGMGMXml(filePathNGMGMXml);
                var xmlDocument = new XmlDocument { XmlResolver = null };
                xmlDocument.Load(filePathNGMGMXml);

                // The predicate matches an ITEM whose ID child text is exactly "SiXABCon". Only
                // the first such ITEM is edited.
                XmlNode siXabConItem = xmlDocument.SelectSingleNode("/ITEMS/ITEM[ID='SiXABCon']");
                if (siXabConItem != null)
                {
                    Logger.Info("[CustomizeNGMGMXml] Item 'SiXABCon' was found and will be modified now.");
                    XmlNode cmdlineNode = siXabConItem.SelectSingleNode("CMDLINE");
                    if (cmdlineNode != null)
                    {
                        // The switches are appended only when absent, case-insensitively, so
                        // running this again does not duplicate them.
                        int indexOfRestart = cmdlineNode.InnerText.IndexOf("-restart=1", StringComparison.CurrentCultureIgnoreCase);
                        if (indexOfRestart < 0)
                        {
                            // Example: "SiXABCon.exe" becomes "SiXABCon.exe -restart=1 -admin=1",
                            // and "x.exe -RESTART=1" gains only " -admin=1".
                            cmdlineNode.InnerText = cmdlineNode.InnerText + " -restart=1";
                            madeChanges = true;
                        }
                        int indexOfAdmin = cmdlineNode.InnerText.IndexOf("-admin=1", StringComparison.CurrentCultureIgnoreCase);
                        if (indexOfAdmin < 0)
                        {
                            cmdlineNode.InnerText = cmdlineNode.InnerText + " -admin=1";
                            madeChanges = true;
                        }
                    }
                    else
                    {
                        Logger.Warn($"[CustomizeNGMGMXml] The item 'SiXABCon' in file '{filePathNGMGMXml}' doesn't have the proper format. Customization of 'SiXABCon' will not be performed.");
                    }
                }
                else
                {
                    Logger.Warn($"[CustomizeNGMGMXml] The item 'SiXABCon' in file '{filePathNGMGMXml}' couldn't be found. Customization of 'SiXABCon' will not be performed.");
                }

                // A missing ASTRA item is logged only as info and leaves madeChanges unchanged.
                XmlNode astraItem = xmlDocument.SelectSingleNode("/ITEMS/ITEM[ID='ASTRA']");
                if (astraItem != null)
                {
                    Logger.Info("[CustomizeNGMGMXml] Item 'ASTRA' was found and will be modified now.");
                    XmlNode cmdlineNode = astraItem.SelectSingleNode("CMDLINE");
                    if (cmdlineNode != null)
                    {
                        // Removes "-config" to get the executable path. If that path is absent
                        // under the new Media\1031 but present under the old one, the absolute old
                        // path is written back with " -config".
                        string cmdlineValue = cmdlineNode.InnerText.Replace("-config", string.Empty).TrimEnd(' ');
                        string testPath1 = Path.Combine(SidexisXgProgramPathSidexis4Subsystem, "Media\\1031", cmdlineValue);
                        if (!File.Exists(testPath1))
                        {
                            string testPath2 = Path.Combine(SidexisXgProgramPath, "Media\\1031", cmdlineValue);
                            if (File.Exists(testPath2))
                            {
                                cmdlineNode.InnerText = testPath2 + " -config";
                                Logger.Info($"[CustomizeNGMGMXml] Test path 2 '{testPath2}' is valid and will be used.");
                                madeChanges = true;
                            }
                            else
                            {
                                Logger.Error($"[CustomizeNGMGMXml] ZFilter.exe couldn't be found in test path 1 + 2. Customization of 'ASTRA' will not be performed.");
                            }
                        }
                        else
                        {
                            Logger.Info($"[CustomizeNGMGMXml] Test path 1 '{testPath1}' is valid and will be used.");
                        }
                    }
                    else
                    {
                        Logger.Error($"[CustomizeNGMGMXml] The item 'ASTRA' in file '{filePathNGMGMXml}' doesn't have the proper format. Customization of 'ASTRA' will not be performed.");
                    }
                }
                else
                {
                    Logger.Info($"[CustomizeNGMGMXml] The item 'ASTRA' in file '{filePathNGMGMXml}' couldn't be found.");
                }

                // When the item is missing, a new ITEM is built with category "device" and the
                // children DISPLAYNAME, ID, HELPTEXT, CMDLINE and ICON, in that order, and is
                // appended as the last child of ITEMS.
                XmlNode constancyTestItem = xmlDocument.SelectSingleNode("/ITEMS/ITEM[ID='ConstancyTest']");
                if (constancyTestItem == null)
                {
                    Logger.Info($"[CustomizeNGMGMXml] The item 'ConstancyTest' in file '{filePathNGMGMXml}' was not found and will be created now.");
                    XmlElement displaynameNode = xmlDocument.CreateElement("DISPLAYNAME");
                    displaynameNode.InnerText = "SiConst";
                    XmlElement idNode = xmlDocument.CreateElement("ID");
                    idNode.InnerText = "ConstancyTest";
                    XmlElement helptextNode = xmlDocument.CreateElement("HELPTEXT");
                    helptextNode.InnerText = "Konstanzprüfung";
                    helptextNode.SetAttribute("tattle_id", "1102");
                    helptextNode.SetAttribute("tattle_module", "Sidexis");
                    XmlElement cmdLineNode = xmlDocument.CreateElement("CMDLINE");
                    cmdLineNode.InnerText = @"..\..\SiConst\SIDEXIS.exe -restart=1";
                    XmlElement iconNode = xmlDocument.CreateElement("ICON");
                    iconNode.InnerText = "SIDEXIS.png";
                    constancyTestItem = xmlDocument.CreateElement("ITEM");
                    XmlAttribute categoryAttribute = xmlDocument.CreateAttribute("category");
                    categoryAttribute.Value = "device";
                    constancyTestItem.Attributes.Append(categoryAttribute);
                    constancyTestItem.AppendChild(displaynameNode);
                    constancyTestItem.AppendChild(idNode);
                    constancyTestItem.AppendChild(helptextNode);
                    constancyTestItem.AppendChild(cmdLineNode);
                    constancyTestItem.AppendChild(iconNode);
                    // ITEMS is assumed to exist here; without it AppendChild throws and the step
                    // ends in the catch without saving.
                    XmlNode itemsNode = xmlDocument.SelectSingleNode("/ITEMS");
                    itemsNode.AppendChild(constancyTestItem);
                    madeChanges = true;
                }
                else
                {
                    // An existing ConstancyTest item without a CMDLINE is left untouched, and only
                    // the log line below records that it was found.
                    XmlNode cmdLineNode = constancyTestItem.SelectSingleNode("CMDLINE");
                    if (cmdLineNode != null)
                    {
                        // This overwrites the command line of an existing ConstancyTest item every
                        // time, so madeChanges is always set when the item has a CMDLINE.
                        cmdLineNode.InnerText = @"..\..\SiConst\SIDEXIS.exe -restart=1";
                        madeChanges = true;
                    }
                    Logger.Info($"[CreateNewOrModifyExistingSiXabConItem] The item 'ConstancyTest' in file '{filePathNGMGMXml}' was found and modified.");
                }

                // Unchanged files are not rewritten, so the text repair above is the only write in
                // that case.
                if (madeChanges)
                {
                    xmlDocument.Save(filePathNGMGMXml);
                }
            }
            catch (Exception exception)
            {
                Logger.Error("[CustomizeNGMGMXml] An exception was caught during migration task!", exception);
            }
            Logger.Debug("[CustomizeNGMGMXml] Exit end");
        }


        /// <summary>
        /// Replaces every "?xml:stylesheet" with "?xml-stylesheet" in the file and rewrites the
        /// file only when the text changed. Example: "&lt;?xml:stylesheet type=...?&gt;" becomes
        /// "&lt;?xml-stylesheet type=...?&gt;".
        /// </summary>
        private void FixInvalidCharacterInNGMGMXml(string filePathNGMGMXml)
        {
            string fileText = string.Empty;
            // StreamReader detects a byte order mark; text without one is read byte for byte, and
            // the file is written back in the encoding it was read with.
            Encoding fileEncoding;
            // iso-8859-1 is the fallback encoding. With detectEncoding set to true, a byte order
            // mark overrides it, and CurrentEncoding, read after ReadToEnd, reflects what was
            // actually used.
            using (var streamReader = new StreamReader(filePathNGMGMXml, Encoding.GetEncoding("iso-8859-1"), true))
            {
                fileText = streamReader.ReadToEnd();
                fileEncoding = streamReader.CurrentEncoding;
            }
            string fixedFileText = fileText.Replace("?xml:stylesheet", "?xml-stylesheet");
            if (fileText != fixedFileText)
            {
                using (var streamWriter = new StreamWriter(filePathNGMGMXml, false, fileEncoding))
                {
                    streamWriter.Write(fixedFileText);
                    Logger.Info($"[FixInvalidCharacterInNGMGMXml] Found and replaced invalid character. Saving modified file '{filePathNGMGMXml}'");
                }
            }
        }


        /// <summary>
        /// Sets four keys in [SIDEXISNG] of the ngpiman.ini copied by CopyNGPIManIni, pointing its
        /// bitmaps and its data file into the new installation. It depends on that copy having run
        /// earlier in the list.
        /// </summary>
        private void CustomizeNGPIManIni()
        {
            Logger.Debug("[CustomizeNGPIManIni] Enter");
            try
            {
                string filePathNgpimanIni = Path.Combine(SidexisXgProgramPathSidexis4Subsystem, "ngpiman.ini");
                if (!File.Exists(filePathNgpimanIni))
                {
                    Logger.Error($"[CustomizeNGPIManIni] Ngpiman.ini '{filePathNgpimanIni}' could not be found. Customization will not be performed.");
                    return;
                }
                var iniDocument = new IniDocument();
                const string nameOfSectionSidexisNg = "SIDEXISNG";
                string nameOfKeyUserImagesSmall  = "UserImagesSmall";
                // Example: with the new root "C:\New\", the values become
                // C:\New\UserImagesSmall.bmp, C:\New\UserImages.bmp and C:\New\plugins.xml.
                string valueOfKeyUserImagesSmall = Path.Combine(SidexisXgProgramPathSidexis4Subsystem, "UserImagesSmall.bmp");
                string nameOfKeyUserImagesLarge  = "UserImagesLarge";
                string valueOfKeyUserImagesLarge = Path.Combine(SidexisXgProgramPathSidexis4Subsystem, "UserImages.bmp");
                string nameOfKeyDatafile         = "Datafile";
                string valueOfKeyDatafile        = Path.Combine(SidexisXgProgramPathSidexis4Subsystem, "plugins.xml");
                string nameOfKeyRefreshed        = "Refreshed";
                // Refreshed is reset to "0" alongside the new image and plugins.xml paths that
                // point into the new installation.
                string valueOfKeyRefreshed       = "0";
                iniDocument.Load(filePathNgpimanIni);
                iniDocument.WriteSingleValue(nameOfSectionSidexisNg, nameOfKeyUserImagesSmall, valueOfKeyUserImagesSmall);
                iniDocument.WriteSingleValue(nameOfSectionSidexisNg, nameOfKeyUserImagesLarge, valueOfKeyUserImagesLarge);
                iniDocument.WriteSingleValue(nameOfSectionSidexisNg, nameOfKeyDatafile,        valueOfKeyDatafile);
                iniDocument.WriteSingleValue(nameOfSectionSidexisNg, nameOfKeyRefreshed,       valueOfKeyRefreshed);
                iniDocument.Save(filePathNgpimanIni);
                Logger.Info($"[CustomizeNGPIManIni] The following values were set in '{filePathNgpimanIni}':");
                Logger.Info($"[CustomizeNGPIManIni] [{nameOfSectionSidexisNg}] '{nameOfKeyUserImagesSmall}' = '{valueOfKeyUserImagesSmall}'");
                Logger.Info($"[CustomizeNGPIManIni] [{nameOfSectionSidexisNg}] '{nameOfKeyUserImagesLarge}' = '{valueOfKeyUserImagesLarge}'");
                Logger.Info($"[CustomizeNGPIManIni] [{nameOfSectionSidexisNg}] '{nameOfKeyDatafile}'        = '{valueOfKeyDatafile}'");
                Logger.Info($"[CustomizeNGPIManIni] [{nameOfSectionSidexisNg}] '{nameOfKeyRefreshed}'       = '{valueOfKeyRefreshed}'");
                Logger.Debug("[CustomizeNGPIManIni] Exit end");
            }
            catch (Exception exception)
            {
                Logger.Error("[CustomizeNGPIManIni] An exception was caught during migration task!", exception);
            }
        }


        /// <summary>
        /// Builds the SLIDA input settings from the copied sifiledb.ini and sidexis.ini and stores
        /// them station-specifically. It stops early when input is switched off with Net=0 or when
        /// [FromStation0] File is missing.
        /// </summary>
        private void MigrateSlidaInputSettings()
        {
            Logger.Debug("[MigrateSlidaInputSettings] Enter");
            var sifileDbIni = Path.Combine(SidexisXgProgramPathSidexis4Subsystem, "sifiledb.ini");
            var sidexisIni = Path.Combine(SidexisXgProgramPathSidexis4Subsystem, "sidexis.ini");
            Logger.Info($"[MigrateSlidaInputSettings] Path to Sidexis.ini is  '{sidexisIni}'");
            Logger.Info($"[MigrateSlidaInputSettings] Path to SiFileDB.ini is '{sifileDbIni}'");
            if (!File.Exists(sifileDbIni) || !File.Exists(sidexisIni))
            {
                Logger.Error("[MigrateSlidaInputSettings] One or more files that are needed for this migration step could not be found. Settings will not be migrated.");
            }
            else
            {
                try
                {
                    var documentSifileDbIni = new IniDocument();
                    documentSifileDbIni.Load(sifileDbIni);

                    string checkForExistenceValue = ReadSingleValueWithDefault(documentSifileDbIni, "Location", "Net", "1");
                    // A missing Net key defaults to "1", so input is migrated unless it is
                    // explicitly disabled.
                    if (checkForExistenceValue.Equals("0")) // "0" => deactivated 
                    {
                        // no need to do anything, because Slida input is deactivated!
                        Logger.Info("[MigrateSlidaInputSettings] SLIDA input is disabled. Nothing to to. => Exit");
                        return;
                    }
                    // The mailbox file is the only required value. The three flags default to "0",
                    // which maps to false, when they are missing.
                    string fileFromStation0 = ReadSingleValueWithDefault(documentSifileDbIni, "FromStation0", "File", string.Empty);
                    string autoSelectSingleReq = ReadSingleValueWithDefault(documentSifileDbIni, "Dialogues", "AutoSelectSingleReq", "0");
                    string wsz_allowsReception = ReadSingleValueWithDefault(documentSifileDbIni, "MultiStations", "GetRequest", "0");
                    if (fileFromStation0.IsNullOrEmpty())
                    {
                        Logger.Error("[MigrateSlidaInputSettings] Could not read SLIDA input file from sifiledb.ini. => Exit");
                        return;
                    }
                    var documentSidexisIni = new IniDocument();
                    documentSidexisIni.Load(sidexisIni);
                    // This flag is the only one read from sidexis.ini [CONFIG]; the other values
                    // come from sifiledb.ini.
                    string wsz_issuesAcceptingOrders = ReadSingleValueWithDefault(documentSidexisIni, "CONFIG", "AutoGetTakeReq", "0");
                    // Each boolean is true only for the exact text "1". Values such as "yes" or "
                    // 1" give false.
                    var slidaConfiguration = new SlidaConfiguration
                    {
                        MailboxFile = fileFromStation0,
                        SingleOrderAccept = autoSelectSingleReq.Equals("1"),
                        OrdersCanBeAcceptedHere = wsz_allowsReception.Equals("1"),
                        AcceptOrdersAfterPatientLogin = wsz_issuesAcceptingOrders.Equals("1")
                    };
                    // Stored before logging, so the log lines below describe what was handed to
                    // the store.
                    Configuration.StoreStationSpecificConfigurationFor(slidaConfiguration);
                    Logger.Info("[MigrateSlidaInputSettings] The following values were found:");
                    Logger.Info($"[MigrateSlidaInputSettings] [FromStation0]  File                             = '{fileFromStation0}'");
                    Logger.Info($"[MigrateSlidaInputSettings] [Dialogues]     AutoSelectSingleReq              = '{autoSelectSingleReq}'");
                    Logger.Info($"[MigrateSlidaInputSettings] [MultiStations] GetRequest                       = '{wsz_allowsReception}'");
                    Logger.Info("[MigrateSlidaInputSettings] From these values the following slidaConfiguration object was created:");
                    Logger.Info($"[MigrateSlidaInputSettings] slidaConfiguration.MailboxFile                   = '{slidaConfiguration.MailboxFile}'");
                    Logger.Info($"[MigrateSlidaInputSettings] slidaConfiguration.SingleOrderAccept             = '{slidaConfiguration.SingleOrderAccept}'");
                    Logger.Info($"[MigrateSlidaInputSettings] slidaConfiguration.OrdersCanBeAcceptedHere       = '{slidaConfiguration.OrdersCanBeAcceptedHere}'");
                    Logger.Info($"[MigrateSlidaInputSettings] slidaConfiguration.AcceptOrdersAfterPatientLogin = '{slidaConfiguration.AcceptOrdersAfterPatientLogin}'");
                    Logger.Debug("[MigrateSlidaInputSettings] Exit end");
                }
                catch (Exception exception)
                {
                    Logger.Error("[MigrateSlidaInputSettings] An exception was caught during migration task!", exception);
                }
            }
        }


        /// <summary>
        /// Collects every OffManName entry of [OfficeManagement] in the copied sifiledb.ini, builds
        /// one order production item per entry that can be read, and stores the resulting list
        /// station-specifically.
        /// </summary>
        private void MigrateSlidaOutputSettings()
        {
            Logger.Debug("[MigrateSlidaOutputSettings] Enter");
            try
            {
                var sifileDbIni = Path.Combine(SidexisXgProgramPathSidexis4Subsystem, "sifiledb.ini");
                Logger.Info($"[MigrateSlidaOutputSettings] Path to SiFileDB.ini is '{sifileDbIni}'");
                if (!File.Exists(sifileDbIni))
                {
                    Logger.Error("[MigrateSlidaOutputSettings] One or more files that are needed for this migration step could not be found. Settings will not be migrated.");
                    return;
                }
                var documentSifileDbIni = new IniDocument();
                documentSifileDbIni.Load(sifileDbIni);
                string sectionOfficeManagement = ReadCompleteSectionWithDefault(documentSifileDbIni, "OfficeManagement", string.Empty);
                if (sectionOfficeManagement.IsNullOrEmpty())
                {
                    Logger.Error("[MigrateSlidaOutputSettings] Could not read section 'OfficeManagement' from sifiledb.ini => Exit");
                    return;
                }
                // ReadCompleteSection returns the section as '\n'-separated "key=value" lines;
                // only lines whose key starts with OffManName describe partners. A trailing '\r'
                // on a line would stay part of the partner name.
                List<string> offManNameEntries = sectionOfficeManagement
                    .Split('\n')
                    .Where(item => item.StartsWith("OffManName")).ToList();
                // A configuration is stored even when no entry produced an item, so the store then
                // receives an empty item list.
                var orderProductionConfiguration = new OrderProductionConfiguration();
                foreach (string offManNameEntry in offManNameEntries)
                {
                    OrderProductionConfigurationItem configurationItem = CreateOrderProductConfigurationItem(offManNameEntry, documentSifileDbIni);
                    if (configurationItem != null)
                    {
                        orderProductionConfiguration.OrderProductionConfigurationItems.Add(configurationItem);
                    }
                }
                Configuration.StoreStationSpecificConfigurationFor(orderProductionConfiguration);
                Logger.Debug("[MigrateSlidaOutputSettings] Exit end");
            }
            catch (Exception exception)
            {
                Logger.Error("[MigrateSlidaOutputSettings] An exception was caught during migration task!", exception);
            }
        }


        /// <summary>
        /// A "1" means the office management connection is active; missing or any other value reads
        /// as disabled.
        /// </summary>
        private bool IsSlidaOutputEnabled(IniDocument documentSifileDbIni)
        {
            string checkForExistenceValue = ReadSingleValueWithDefault(documentSifileDbIni, "OfficeManagement", "OffManConnected", "0");
            bool sidexisIsConnected = checkForExistenceValue.Equals("1"); // "0" => deactivated 
            return sidexisIsConnected;
        }


        /// <summary>
        /// Loads the stored order production configuration, removes the first item whose
        /// PartnerName is exactly "SiRoeCtl" and stores the result again. The store is written only
        /// when such an item was found.
        /// </summary>
        private void RemoveSiRoeCtlSlidaPartnerFromS4Configuration()
        {
            try
            {
                Logger.Debug("[RemoveSiRoeCtlSlidaPartnerFromS4Configuration] Enter");
                // This runs before MigrateSlidaOutputSettings would store again only if the order
                // list is changed. In the current order it runs after the output settings were
                // stored and removes any SiRoeCtl partner already present in the new store.
                var currentOrderProductionConfiguration = Configuration.LoadStationSpecificConfigurationFor<OrderProductionConfiguration>();
                var orderProductionConfigurationItems = currentOrderProductionConfiguration.OrderProductionConfigurationItems;
                // Find returns only the first match, so a second item with the same name would
                // remain in the list.
                var siRoeCtlPartner = orderProductionConfigurationItems.Find(opci => opci.PartnerName == "SiRoeCtl");
                if (siRoeCtlPartner==null)
                {
                    return;
                }
                orderProductionConfigurationItems.Remove(siRoeCtlPartner);
                Configuration.StoreStationSpecificConfigurationFor(currentOrderProductionConfiguration);
                Logger.Info("[RemoveSiRoeCtlSlidaPartnerFromS4Configuration] Partner was successfully removed.");
            }
            catch (Exception exception)
            {
                Logger.Error("[RemoveSiRoeCtlSlidaPartnerFromS4Configuration] An exception was caught during migration task!", exception);
            }
            finally
            {
                Logger.Debug("[RemoveSiRoeCtlSlidaPartnerFromS4Configuration] Exit end");
            }
        }
        
        
        /// <summary>
        /// Turns one "OffManName&lt;n&gt;=&lt;partner&gt;" line into an item. It finds the mailbox
        /// file from [ToStation&lt;n&gt;], reads the key=value lines of the partner's own section
        /// over the defaults and maps the result. Any failure returns null, and the caller skips
        /// that entry.
        /// </summary>
        private OrderProductionConfigurationItem CreateOrderProductConfigurationItem(string offManNameEntry, IniDocument documentSifileDbIni)
        {
            try
            {
                Logger.Debug("[CreateOrderProductConfigurationItem] Enter");
                // Split('=') with exactly two parts is required, so a partner name that itself
                // contains '=' drops the entry. fragments[0] is the key, for example
                // "OffManName3", and fragments[1] is the partner section name.
                var offManNameFragments = offManNameEntry.Split('=');
                if (offManNameFragments.Count() != 2) // expected 2 fragments: priority and name of configuration
                {
                    Logger.Error($"[CreateOrderProductConfigurationItem] The OffManNameEntry '{offManNameEntry}' could not be separated into two parts.");
                    return null;
                }
                // The key part, not the partner name, selects the ToStation section.
                string mailboxFileName = GetSlidaFileNameFromOffManNameEntry(offManNameFragments[0], documentSifileDbIni);
                if (mailboxFileName.IsNullOrEmpty())
                {
                    Logger.Error("[CreateOrderProductConfigurationItem] GetSlidaFileNameFromOffManNameEntry returned with error.");
                    return null;
                }
                // Number 36 is skipped here, after its mailbox file has already been looked up, so
                // an entry whose ToStation section has no File is rejected with the lookup error
                // before this check runs.
                if (ExtractNumberFromOffManName(offManNameFragments[0]) == 36)
                {
                    Logger.Info("[CreateOrderProductConfigurationItem] Skipping SiRoeCtl partner entry.");
                    return null;
                }
                // The partner name is also used as the name of the section that holds this
                // partner's settings.
                string partnerName = offManNameFragments[1]; // the name of the configuration as in sifiledb.ini under [OfficeManagement]
                // This is the pipeline: the raw section lines, then the defaults for the partner,
                // then the defaults overridden by the lines, then the mapped item.
                List<string> keyValuePairs = GetKeyValuePairsFromPartnerSection(documentSifileDbIni, partnerName);
                SiFileDbPartnerSettings partnerSettings = GetPartnerSettingsWithDefaultValues(partnerName, mailboxFileName);
                partnerSettings = FillPartnerSettingsFromKeyValuePairs(keyValuePairs, partnerSettings);
                OrderProductionConfigurationItem orderProductionConfiguration = GetOrderProductionConfigurationItemFromPartnerSettings(partnerSettings);
                LogActionResult(partnerSettings, orderProductionConfiguration);
                Logger.Debug("[CreateOrderProductConfigurationItem] Exit end");
                return orderProductionConfiguration;
            }
            catch (Exception exception)
            {
              Logger.Error("[CreateOrderProductConfigurationItem] An exception was caught!", exception);
            }
            return null;
        }


        /// <summary>
        /// Example: a section with "MakesMoney=1\nTaskSwitch=0" gives two lines.
        /// ReadCompleteSectionWithDefault supplies an empty string for a missing section.
        /// </summary>
        private List<string> GetKeyValuePairsFromPartnerSection(IniDocument documentSifileDbIni, string partnerName)
        {
            string allKeyValuePairs = ReadCompleteSectionWithDefault(documentSifileDbIni, partnerName, string.Empty);
            // A missing partner section yields an empty string, which gives one empty line, so all
            // the defaults stay in place.
            return allKeyValuePairs.Split('\n').ToList();
        }


        /// <summary>
        /// The starting values come from the SiFileDbPartnerSettings constructor;
        /// FillPartnerSettingsFromKeyValuePairs overrides only the keys present in the section.
        /// </summary>
        private static SiFileDbPartnerSettings GetPartnerSettingsWithDefaultValues(string partnerName, string mailboxFileName)
        {
            return new SiFileDbPartnerSettings(partnerName, mailboxFileName);
        }


        /// <summary>
        /// Logs the raw partner settings and the mapped item one after the other, so each
        /// conversion can be checked in the log.
        /// </summary>
        private void LogActionResult(SiFileDbPartnerSettings partnerSettings, OrderProductionConfigurationItem orderProductionConfigurationItem)
        {
            Logger.Info($"[CreateOrderProductConfigurationItem] The following values have been determined for partner with name '{partnerSettings.PartnerName}':");
            Logger.Info($"[CreateOrderProductConfigurationItem] MakesMoney                          = '{partnerSettings.MakesMoney}'");
            Logger.Info($"[CreateOrderProductConfigurationItem] HasPatient                          = '{partnerSettings.HasPatient}'");
            Logger.Info($"[CreateOrderProductConfigurationItem] Analyst                             = '{partnerSettings.Analyst}'");
            Logger.Info($"[CreateOrderProductConfigurationItem] AutoMailNew                         = '{partnerSettings.AutoMailNew}'");
            Logger.Info($"[CreateOrderProductConfigurationItem] UseAlsoManualID                     = '{partnerSettings.UseAlsoManualId}'");
            Logger.Info($"[CreateOrderProductConfigurationItem] PatientInFilename                   = '{partnerSettings.PatientInFilename}'");
            Logger.Info($"[CreateOrderProductConfigurationItem] PartnerName                         = '{partnerSettings.PartnerName}'");
            Logger.Info($"[CreateOrderProductConfigurationItem] mailboxFileName                     = '{partnerSettings.MailboxFilename}'");
            Logger.Info($"[CreateOrderProductConfigurationItem] TaskSwitch                          = '{partnerSettings.TaskSwitch}'");
            Logger.Info($"[CreateOrderProductConfigurationItem] TaskPath                            = '{partnerSettings.TaskPath}'");
            Logger.Info($"[CreateOrderProductConfigurationItem] WndClass                            = '{partnerSettings.WndClass}'");
            Logger.Info($"[CreateOrderProductConfigurationItem] ReceiveVolume                       = '{partnerSettings.ReceiveVolume}'");
            Logger.Info($"[CreateOrderProductConfigurationItem] DicomDir                            = '{partnerSettings.DicomDir}'");
            Logger.Info($"[CreateOrderProductConfigurationItem] FaceScan                            = '{partnerSettings.FaceScan}'");
            Logger.Info($"[CreateOrderProductConfigurationItem] ExternalManufacturer                = '{partnerSettings.ExternalManufacturer}'");
            Logger.Info($"[CreateOrderProductConfigurationItem] ExternalManufacturerProfile         = '{partnerSettings.ExternalManufacturerProfile}'");
            Logger.Info("[CreateOrderProductConfigurationItem] From these values, the following item was created:");
            Logger.Info($"[CreateOrderProductConfigurationItem] IsAccounting                        = '{orderProductionConfigurationItem.IsAccounting}'");
            Logger.Info($"[CreateOrderProductConfigurationItem] IsPatientDataBase                   = '{orderProductionConfigurationItem.IsPatientDataBase}'");
            Logger.Info($"[CreateOrderProductConfigurationItem] IsImageExchange                     = '{orderProductionConfigurationItem.IsImageExchange}'");
            Logger.Info($"[CreateOrderProductConfigurationItem] AutomaticallyReceivesCopy           = '{orderProductionConfigurationItem.AutomaticallyReceivesCopy}'");
            Logger.Info($"[CreateOrderProductConfigurationItem] ReportInternalIdIfExternalIsMissing = '{orderProductionConfigurationItem.ReportInternalIdIfExternalIsMissing}'");
            Logger.Info($"[CreateOrderProductConfigurationItem] IntegratePatientNameInImageFileName = '{orderProductionConfigurationItem.IntegratePatientNameInImageFileName}'");
            Logger.Info($"[CreateOrderProductConfigurationItem] PartnerName                         = '{orderProductionConfigurationItem.PartnerName}'");
            Logger.Info($"[CreateOrderProductConfigurationItem] MailboxFilename                     = '{orderProductionConfigurationItem.MailboxFilename}'");
            Logger.Info($"[CreateOrderProductConfigurationItem] CanBeAccessedByProgramChange        = '{orderProductionConfigurationItem.CanBeAccessedByProgramChange}'");
            Logger.Info($"[CreateOrderProductConfigurationItem] NameAndPathOfSoftware               = '{orderProductionConfigurationItem.NameAndPathOfSoftware}'");
            Logger.Info($"[CreateOrderProductConfigurationItem] WindowClassName                     = '{orderProductionConfigurationItem.WindowClassName}'");
            Logger.Info($"[CreateOrderProductConfigurationItem] SlidaExportOption                   = '{orderProductionConfigurationItem.SlidaExportOption}'");
            Logger.Info($"[CreateOrderProductConfigurationItem] Slida3DExportFileFormatOption       = '{orderProductionConfigurationItem.Slida3DExportFileFormatOption}'");
            Logger.Info($"[CreateOrderProductConfigurationItem] ExportFileFormatFacescanObj         = '{orderProductionConfigurationItem.ExportFileFormatFacescanObj}'");
            Logger.Info($"[CreateOrderProductConfigurationItem] EnableThirdPartyVolumeExport        = '{orderProductionConfigurationItem.EnableThirdPartyVolumeExport}'");
            Logger.Info($"[CreateOrderProductConfigurationItem] ThirdPartyVolumeExportProfileName   = '{orderProductionConfigurationItem.ThirdPartyVolumeExportProfileName}'");
        }


        /// <summary>
        /// Each flag is true only for the exact text "1". The three text fields, TaskPath, WndClass
        /// and ExternalManufacturerProfile, are copied unchanged. ReceiveVolume and DicomDir are
        /// mapped to enum values by the helpers below.
        /// </summary>
        private static OrderProductionConfigurationItem GetOrderProductionConfigurationItemFromPartnerSettings(SiFileDbPartnerSettings partnerSettings)
        {
            var orderProductionConfiguration = new OrderProductionConfigurationItem
            {
                IsAccounting = partnerSettings.MakesMoney.Equals("1"),
                IsPatientDataBase = partnerSettings.HasPatient.Equals("1"),
                IsImageExchange = partnerSettings.Analyst.Equals("1"),
                AutomaticallyReceivesCopy = partnerSettings.AutoMailNew.Equals("1"),
                ReportInternalIdIfExternalIsMissing = partnerSettings.UseAlsoManualId.Equals("1"),
                IntegratePatientNameInImageFileName = partnerSettings.PatientInFilename.Equals("1"),
                PartnerName = partnerSettings.PartnerName,
                MailboxFilename = partnerSettings.MailboxFilename,
                CanBeAccessedByProgramChange = partnerSettings.TaskSwitch.Equals("1"),
                NameAndPathOfSoftware = partnerSettings.TaskPath,
                WindowClassName = partnerSettings.WndClass,
                SlidaExportOption = GetSlidaExportOptionFromSifileDbValue(partnerSettings.ReceiveVolume),
                Slida3DExportFileFormatOption = GetSlida3DExportFileFormatOptionFromSifileDbValue(partnerSettings.DicomDir),
                ExportFileFormatFacescanObj = partnerSettings.FaceScan.Equals("1"),
                EnableThirdPartyVolumeExport = partnerSettings.ExternalManufacturer.Equals("1"),
                ThirdPartyVolumeExportProfileName = partnerSettings.ExternalManufacturerProfile
            };
            return orderProductionConfiguration;
        }


        /// <summary>
        /// Goes through each line and tests it against all fourteen keys, keeping the current value
        /// wherever the line does not match. It returns the same partnerSettings reference it was
        /// given.
        /// </summary>
        private SiFileDbPartnerSettings FillPartnerSettingsFromKeyValuePairs(IEnumerable<string> keyValuePairs, SiFileDbPartnerSettings partnerSettings)
        {
            // Every line is tested against every key, so if a key appears twice in a section the
            // last occurrence wins.
            foreach (string keyValuePair in keyValuePairs)
            {
                partnerSettings.MakesMoney = GetValueFromKey(keyValuePair, "MakesMoney", partnerSettings.MakesMoney);
                partnerSettings.HasPatient = GetValueFromKey(keyValuePair, "HasPatient", partnerSettings.HasPatient);
                partnerSettings.Analyst = GetValueFromKey(keyValuePair, "Analyst", partnerSettings.Analyst);
                partnerSettings.AutoMailNew = GetValueFromKey(keyValuePair, "AutoMailNew", partnerSettings.AutoMailNew);
                partnerSettings.UseAlsoManualId = GetValueFromKey(keyValuePair, "UseAlsoManualID", partnerSettings.UseAlsoManualId);
                partnerSettings.PatientInFilename = GetValueFromKey(keyValuePair, "PatientInFilename", partnerSettings.PatientInFilename);
                partnerSettings.TaskSwitch = GetValueFromKey(keyValuePair, "TaskSwitch", partnerSettings.TaskSwitch);
                partnerSettings.TaskPath = GetValueFromKey(keyValuePair, "TaskPath", partnerSettings.TaskPath);
                partnerSettings.WndClass = GetValueFromKey(keyValuePair, "WndClass", partnerSettings.WndClass);
                partnerSettings.ReceiveVolume = GetValueFromKey(keyValuePair, "ReceiveVolume", partnerSettings.ReceiveVolume);
                // The key is matched as "DICOMDIR" exactly, so a section that spells it "DicomDir"
                // leaves the default in place.
                partnerSettings.DicomDir = GetValueFromKey(keyValuePair, "DICOMDIR", partnerSettings.DicomDir);
                partnerSettings.FaceScan = GetValueFromKey(keyValuePair, "FaceScan", partnerSettings.FaceScan);
                partnerSettings.ExternalManufacturer = GetValueFromKey(keyValuePair, "ExternalManufacturer", partnerSettings.ExternalManufacturer);
                partnerSettings.ExternalManufacturerProfile = GetValueFromKey(keyValuePair, "ExternalManufacturerProfile", partnerSettings.ExternalManufacturerProfile);
            }
            return partnerSettings;
        }


        /// <summary>
        /// Example: "1" gives Dicomdir, while "0" or "" gives Dcm.
        /// </summary>
        private static Slida3DExportFileFormatOption GetSlida3DExportFileFormatOptionFromSifileDbValue(string slida3DExportFileFormatOption)
        {
            // Only "1" selects a DICOMDIR; every other value falls back to plain DICOM files.
            return slida3DExportFileFormatOption == "1"
                ? Slida3DExportFileFormatOption.Dicomdir
                : Slida3DExportFileFormatOption.Dcm;
        }


        /// <summary>
        /// Example: "2" gives Thumbnail2D, "1" gives Sidexis, and "0" gives
        /// PartnerCanReceiveVolume. The tests compare exact strings.
        /// </summary>
        private static SlidaExportOption GetSlidaExportOptionFromSifileDbValue(string siFileDbValue)
        {
            // Values other than "1" and "2", including empty ones, map to PartnerCanReceiveVolume (0).
            if (siFileDbValue.Equals("2")) return SlidaExportOption.Thumbnail2D;
            if (siFileDbValue.Equals("1")) return SlidaExportOption.Sidexis;
            return SlidaExportOption.PartnerCanReceiveVolume;
        }


        /// <summary>
        /// Example: OffManName36 reads [ToStation36] File. On any read failure an empty string is
        /// returned and the caller rejects the entry.
        /// </summary>
        private string GetSlidaFileNameFromOffManNameEntry(string offManName, IniDocument documentSifileDbIni)
        {
            Logger.Debug("[GetSlidaFileNameFromOffManNameEntry] Enter");
            string fileName = string.Empty;
            try
            {
                // Example: OffManName=36 -> [ToStation36] File=offman.xxx
                int numberFromOffManName = ExtractNumberFromOffManName(offManName);
                string keyName = $"ToStation{numberFromOffManName}";
                // ReadSingleValue is called directly here, so a missing section or key ends in the
                // catch below, and the empty result makes the caller reject the entry.
                fileName = documentSifileDbIni.ReadSingleValue(keyName, "File");
                Logger.Debug("[GetSlidaFileNameFromOffManNameEntry] Exit end");
            }
            catch (Exception exception)
            {
                Logger.Error("[GetSlidaFileNameFromOffManNameEntry] An exception was caught!", exception);
            }
            return fileName;
        }


        /// <summary>
        /// Strips the prefix and converts the remaining text to a number. It is called twice per
        /// entry: once for the ToStation lookup and once for the skip check.
        /// </summary>
        private int ExtractNumberFromOffManName(string offManName)
        {
            Logger.Info("[ExtractNumberFromOffManName] Enter");
            offManName = offManName.Replace("OffManName", string.Empty);
            // An "OffManName" key with no suffix counts as number 1. Example: "OffManName" gives 1
            // and "OffManName36" gives 36. A non-numeric suffix makes Convert.ToInt32 throw.
            int offManNumber = offManName != string.Empty ? Convert.ToInt32(offManName) : 1;
            Logger.Info($"[ExtractNumberFromOffManName] Extracted offManNumber = '{offManNumber}'");
            Logger.Info("[ExtractNumberFromOffManName] Exit end");
            return offManNumber;
        }


        /// <summary>
        /// Returns the value after '=' when the line's key equals the requested key exactly, and
        /// otherwise returns the given default. Example: "TaskPath=C:\a.exe" with key "TaskPath"
        /// gives "C:\a.exe", and "TaskPath = x" keeps the default because the key text "TaskPath "
        /// does not match. No trimming is done on either side.
        /// </summary>
        private string GetValueFromKey(string keyValuePair, string key, string defaultValue)
        {
            string value = defaultValue;
            string[] keyAndValue = keyValuePair.Split('=');
            // Only a line with exactly one '=' and an exact, case-sensitive key match overrides
            // the default. Values containing '=' and empty lines keep the previous value.
            if ((keyAndValue.Length == 2) && keyAndValue[0].Equals(key))
            {
                value = keyAndValue[1];
            }
            return value;
        }
        #region Migrate Patient data
        /// <summary>
        /// Converts [CONFIG] ShowPatientData of the copied sidexis.ini into the five display flags
        /// and saves them through _hipaaConfigurationWriter. Its catch logs every failure,
        /// including one raised by the writer, as a missing key.
        /// </summary>
        private void MigratePatientData()
        {
            Logger.Debug("[MigratePatientData] Enter");
            string filePathSidexisIni = Path.Combine(SidexisXgProgramPathSidexis4Subsystem, "sidexis.ini");
            if (!File.Exists(filePathSidexisIni))
            {
                Logger.Error($"[MigratePatientData] sidexis.ini '{filePathSidexisIni}' does not exist. Settings will not be migrated.");
                return;
            }
            var documentSidexisIni = new IniDocument();
            try
            {
                documentSidexisIni.Load(filePathSidexisIni);
                // A missing ShowPatientData falls back to this string, so last name, first name
                // and birth date are shown, but not the card ID.
                string kitStandard = "$LastName$, $FirstName$ *$Birthdate_short$";
                string showPatientData = ReadSingleValueWithDefault(documentSidexisIni, "CONFIG", "ShowPatientData", kitStandard);
                if (showPatientData == kitStandard)
                    Logger.Info("[MigratePatientData] Using default HIPAA string.");
                // Each flag is set by a substring test on the placeholder, so any order or
                // separator in the old string maps to the same result.
                bool showCardId = showPatientData.Contains("$PatientID$");
                bool showLastName = showPatientData.Contains("$LastName$");
                bool showFirstName = showPatientData.Contains("$FirstName$");
                bool showBirthday = showPatientData.Contains("$Birthdate_short$");
                bool showPatientImage = false; // not available as a string
                // The flags are saved before they are logged, so if saving throws, the log lines
                // below are not written.
                _hipaaConfigurationWriter.SaveHipaaConfiguration(showCardId, showLastName, showFirstName, showBirthday, showPatientImage);
                Logger.Info("[MigratePatientData] The following HIPAA string was found:");
                Logger.Info($"[MigratePatientData] [CONFIG] ShowPatientData = '{showPatientData}'");
                Logger.Info("[MigratePatientData] From this string the following hipaaConfiguration object was created:");
                Logger.Info($"[MigratePatientData] hipaaConfiguration.ShowBirthDate    = '{showBirthday}'");
                Logger.Info($"[MigratePatientData] hipaaConfiguration.ShowCardId       = '{showCardId}'");
                Logger.Info($"[MigratePatientData] hipaaConfiguration.ShowFirstName    = '{showFirstName}'");
                Logger.Info($"[MigratePatientData] hipaaConfiguration.ShowLastName     = '{showLastName}'");
                Logger.Info($"[MigratePatientData] hipaaConfiguration.ShowPatientImage = '{showPatientImage}'");
            }
            catch (Exception)
            {
                Logger.Info($"[MigratePatientData] Key 'ShowPatientData' does not exist in sidexis.ini '{filePathSidexisIni}'. Settings will not be migrated.");
            }
            Logger.Debug("[MigratePatientData] Exit end");
        }
        #endregion
        #region Migrate tooth scheme
        /// <summary>
        /// Maps [CONFIG] SchemeUS of the copied sidexis.ini onto the ADA and FDI flags of
        /// _siteModel. The flags are saved later by SaveSiteInformation, and a null model fails
        /// here inside the catch.
        /// </summary>
        private void MigrateToothScheme()
        {
            Logger.Debug("[MigrateToothScheme] Enter");
            string filePathSidexisIni = Path.Combine(SidexisXgProgramPathSidexis4Subsystem, "sidexis.ini");
            if (!File.Exists(filePathSidexisIni))
            {
                Logger.Error($"[MigrateToothScheme] sidexis.ini '{filePathSidexisIni}' does not exist. Settings will not be migrated.");
                return;
            }
            var documentSidexisIni = new IniDocument();
            try
            {
                documentSidexisIni.Load(filePathSidexisIni);
                string schemeUs = ReadSingleValueWithDefault(documentSidexisIni, "CONFIG", "SchemeUS", "0");
                // Only "1" selects ADA; any other or a missing value gives FDI, and the two flags
                // are always opposite.
                _siteModel.IsAda = (schemeUs == "1"); // "0" => FDI Scheme
                _siteModel.IsFdi = !_siteModel.IsAda;
                Logger.Info("[MigrateToothScheme] The following toothScheme was found:");
                Logger.Info($"[MigrateToothScheme] [CONFIG] SchemeUS = '{schemeUs}'");
                Logger.Info("[MigrateToothScheme] From this value the following siteModel object was created:");
                Logger.Info($"[MigrateToothScheme] siteModel.IsAda = '{_siteModel.IsAda}'");
                Logger.Info($"[MigrateToothScheme] siteModel.IsFdi = '{_siteModel.IsFdi}'");
                Logger.Debug("[MigrateToothScheme] Exit end");
            }
            catch (Exception exception)
            {
                Logger.Error("[MigrateToothScheme] An exception was caught during migration task!", exception);
            }
        }
        #endregion


        #region Helper functions
        /// <summary>
        /// Any exception from the read, a missing section or key among them, is turned into the
        /// default.
        /// </summary>
        private string ReadSingleValueWithDefault(IniDocument iniDocument, string sectionName, string keyName, string defaultValue)
        {
            // Used wherever a missing key is acceptable. It logs a warning each time and returns
            // the caller's default, which lets callers test for empty or default values instead of
            // catching exceptions.
            string value;
            try
            {
                value = iniDocument.ReadSingleValue(sectionName, keyName);
            }
            catch (Exception)
            {
                Logger.Warn($"[ReadSingleValueWithDefault] Value of [{sectionName}] '{keyName}' was not found. Returning default value '{defaultValue}' instead.");
                value = defaultValue;
            }
            return value;
        }


        /// <summary>
        /// Same pattern as ReadSingleValueWithDefault, for whole sections. The section text is
        /// returned as the IniDocument produces it, and callers split it on '\n' themselves.
        /// </summary>
        private string ReadCompleteSectionWithDefault(IniDocument iniDocument, string sectionName, string defaultValue)
        {
            string value;
            try
            {
                value = iniDocument.ReadCompleteSection(sectionName);
            }
            catch (Exception)
            {
                Logger.Warn($"[ReadCompleteSectionWithDefault] Value of section [{sectionName}] was not found. Returning default value '{defaultValue}' instead.");
                value = defaultValue;
            }
            return value;
        }
        #endregion

        #region Migrate QR settings
        /// <summary>
        /// Merges this station's [Emigration] retention settings from the copied sifiledb.ini into
        /// the global EmigrationConfiguration and stores it again. A station with ForgetKeepDays of
        /// zero or less changes nothing.
        /// </summary>
        private void MigrateQrSetupSettings()
        {
            Logger.Debug("[MigrateQrSetupSettings] Enter");
            var sifileDbIni = Path.Combine(SidexisXgProgramPathSidexis4Subsystem, "sifiledb.ini");
            Logger.Info($"[MigrateQrSetupSettings] Path to SiFileDB.ini is '{sifileDbIni}'");
            if (!File.Exists(sifileDbIni))
            {
                Logger.Error("[MigrateQrSetupSettings] One or more files that are needed for this migration step could not be found. Settings will not be migrated.");
            }
            else
            {
                try
                {
                    var documentSifileDbIni = new IniDocument();
                    documentSifileDbIni.Load(sifileDbIni);
                    // The "-1" default makes a missing key count as switched off in the check
                    // below.
                    string forgetKeepDays = ReadSingleValueWithDefault(documentSifileDbIni, "Emigration", "ForgetKeepDays", "-1");
                    // Convert.ToInt32 throws on a non-numeric ForgetKeepDays, which ends the step
                    // in the catch. A missing key yields the default "-1", so stations without
                    // retention configured leave the global settings untouched.
                    if (Convert.ToInt32(forgetKeepDays) <= 0) // this also covers the value "-1", which is the default
                    {
                        // no need to do anything, because Emigration is disabled!
                        Logger.Info("[MigrateQrSetupSettings] Emigration function is not activated on this station. => Exit");
                        return;
                    }
                    string forgetMax = ReadSingleValueWithDefault(documentSifileDbIni, "Emigration", "ForgetMax", string.Empty);
                    string forgetStart = ReadSingleValueWithDefault(documentSifileDbIni, "Emigration", "ForgetStart", string.Empty);
                    string forgetTestInterval = ReadSingleValueWithDefault(documentSifileDbIni, "Emigration", "ForgetTestInterval", string.Empty);
                    string forgetableTypeXc = ReadSingleValueWithDefault(documentSifileDbIni, "Emigration", "ForgetableTypeXC", string.Empty);
                    string forgetableTypeXi = ReadSingleValueWithDefault(documentSifileDbIni, "Emigration", "ForgetableTypeXI", string.Empty);
                    string forgetableTypeXp = ReadSingleValueWithDefault(documentSifileDbIni, "Emigration", "ForgetableTypeXP", string.Empty);
                    string forgetableTypeXs = ReadSingleValueWithDefault(documentSifileDbIni, "Emigration", "ForgetableTypeXS", string.Empty);
                    string forgetableTypeVi = ReadSingleValueWithDefault(documentSifileDbIni, "Emigration", "ForgetableTypeVI", string.Empty);
                    string forgetableTypeXv = ReadSingleValueWithDefault(documentSifileDbIni, "Emigration", "ForgetableTypeXV", string.Empty);
                    string forgetableTypeXQm = ReadSingleValueWithDefault(documentSifileDbIni, "Emigration", "ForgetableTypeX?", string.Empty);
                    string forgetableTypeVQm = ReadSingleValueWithDefault(documentSifileDbIni, "Emigration", "ForgetableTypeV?", string.Empty);
                    Logger.Info("[MigrateQrSetupSettings] The following values were found:");
                    Logger.Info($"[MigrateQrSetupSettings] [Emigration]  ForgetKeepDays = '{forgetKeepDays}'");
                    Logger.Info($"[MigrateQrSetupSettings] [Emigration]  ForgetMax = '{forgetMax}'");
                    Logger.Info($"[MigrateQrSetupSettings] [Emigration]  ForgetStart = '{forgetStart}'");
                    Logger.Info($"[MigrateQrSetupSettings] [Emigration]  ForgetTestInterval = '{forgetTestInterval}'");
                    Logger.Info($"[MigrateQrSetupSettings] [Emigration]  ForgetableTypeXC = '{forgetableTypeXc}'");
                    Logger.Info($"[MigrateQrSetupSettings] [Emigration]  ForgetableTypeXI = '{forgetableTypeXi}'");
                    Logger.Info($"[MigrateQrSetupSettings] [Emigration]  ForgetableTypeXP = '{forgetableTypeXp}'");
                    Logger.Info($"[MigrateQrSetupSettings] [Emigration]  ForgetableTypeXS = '{forgetableTypeXs}'");
                    Logger.Info($"[MigrateQrSetupSettings] [Emigration]  ForgetableTypeVI = '{forgetableTypeVi}'");
                    Logger.Info($"[MigrateQrSetupSettings] [Emigration]  ForgetableTypeXV = '{forgetableTypeXv}'");
                    Logger.Info($"[MigrateQrSetupSettings] [Emigration]  ForgetableTypeX? = '{forgetableTypeXQm}'");
                    Logger.Info($"[MigrateQrSetupSettings] [Emigration]  ForgetableTypeV? = '{forgetableTypeVQm}'");
                    // first grab the current global settings
                    Logger.Info("[MigrateQrSetupSettings] Merging values:");
                    // Retention settings are global and shared by all stations, so this station's
                    // values are merged into what is already stored rather than replacing it. The
                    // merge rules below make the outcome independent of the order in which
                    // stations migrate, apart from ForgetMax and ForgetTestInterval.
                    EmigrationConfiguration currentEmigrationConfiguration = Configuration.LoadGlobalConfigurationFor<EmigrationConfiguration>();
                    // The merge rules are: ForgetKeepDays keeps the larger number and ForgetStart
                    // keeps the earlier date. Example: a stored ForgetKeepDays "30" against a
                    // station value "90" stores "90". A stored ForgetKeepDays that is not numeric
                    // makes Convert.ToInt32 throw, and nothing is stored.
                    Logger.Info($"[MigrateQrSetupSettings] [Emigration]  old global values: '{currentEmigrationConfiguration}'");
                    // take over "ForgetMax" and "ForgetTestInterval" from this station
                    currentEmigrationConfiguration.SiFileDbIni_EmigrationSection["ForgetMax"] = forgetMax;
                    currentEmigrationConfiguration.SiFileDbIni_EmigrationSection["ForgetTestInterval"] = forgetTestInterval;
                    // determine the earlier date for "ForgetStart" and store the result into the "currentSettings"
                    if (currentEmigrationConfiguration.SiFileDbIni_EmigrationSection.ContainsKey("ForgetStart"))
                    {
                        // ForgetStart is parsed with the fixed format dd.MM.yyyy in the invariant
                        // culture, so a value like "05.03.2014" parses but an empty or differently
                        // formatted value throws and aborts this whole step through the catch
                        // below, leaving the global configuration unstored.
                        DateTime dateTimeOfQrMigrationValue = DateTime.ParseExact(forgetStart, "dd.MM.yyyy", CultureInfo.InvariantCulture);
                        DateTime dateTimeOfPreinstalledValue = DateTime.ParseExact(currentEmigrationConfiguration.SiFileDbIni_EmigrationSection["ForgetStart"], "dd.MM.yyyy", CultureInfo.InvariantCulture);
                        // The earlier of the two start dates is kept, so a station with an older
                        // start never moves the shared start forward. Example: station
                        // "01.02.2013" against stored "15.06.2014" stores "01.02.2013".
                        if (dateTimeOfQrMigrationValue < dateTimeOfPreinstalledValue) currentEmigrationConfiguration.SiFileDbIni_EmigrationSection["ForgetStart"] = forgetStart;
                    }
                    else
                    {
                        // With no stored ForgetStart, the station value is taken as it is, even
                        // when empty, and it is not parsed in this branch.
                        currentEmigrationConfiguration.SiFileDbIni_EmigrationSection["ForgetStart"] = forgetStart;
                    }
                    // choose the biggest "ForgetKeepDays" of the two values and save it in the "currentSettings" 
                    if (currentEmigrationConfiguration.SiFileDbIni_EmigrationSection.ContainsKey("ForgetKeepDays")) currentEmigrationConfiguration.SiFileDbIni_EmigrationSection["ForgetKeepDays"] = Convert.ToString(Math.Max(Convert.ToInt32(forgetKeepDays), Convert.ToInt32(currentEmigrationConfiguration.SiFileDbIni_EmigrationSection["ForgetKeepDays"])));
                    else currentEmigrationConfiguration.SiFileDbIni_EmigrationSection["ForgetKeepDays"] = forgetKeepDays;
                    // for each "ForgetType" use "activate" if at least one of both of the values is "activate"
                    MergeForgetableType(
                        currentEmigrationConfiguration.SiFileDbIni_EmigrationSection,
                        "ForgetableTypeXC",
                        forgetableTypeXc);
                    // All eight media-type flags go through the same merge. The key strings,
                    // including the two that end in '?', are literal names that must match both
                    // the INI keys read above and the keys in the stored dictionary.
                    MergeForgetableType(
                        currentEmigrationConfiguration.SiFileDbIni_EmigrationSection,
                        "ForgetableTypeXI",
                        forgetableTypeXi);
                    MergeForgetableType(
                        currentEmigrationConfiguration.SiFileDbIni_EmigrationSection,
                        "ForgetableTypeXP",
                        forgetableTypeXp);
                    MergeForgetableType(
                        currentEmigrationConfiguration.SiFileDbIni_EmigrationSection,
                        "ForgetableTypeXS",
                        forgetableTypeXs);
                    MergeForgetableType(
                        currentEmigrationConfiguration.SiFileDbIni_EmigrationSection,
                        "ForgetableTypeVI",
                        forgetableTypeVi);
                    MergeForgetableType(
                        currentEmigrationConfiguration.SiFileDbIni_EmigrationSection,
                        "ForgetableTypeXV",
                        forgetableTypeXv);
                    MergeForgetableType(
                        currentEmigrationConfiguration.SiFileDbIni_EmigrationSection,
                        "ForgetableTypeX?",
                        forgetableTypeXQm);
                    MergeForgetableType(
                        currentEmigrationConfiguration.SiFileDbIni_EmigrationSection,
                        "ForgetableTypeV?",
                        forgetableTypeVQm);
                    // finally store the merged settings
                    Configuration.StoreGlobalConfigurationFor(currentEmigrationConfiguration);
                    // The merged object is logged after storing, using its own string form.
                    Logger.Info($"[MigrateQrSetupSettings] [Emigration]  stored: '{currentEmigrationConfiguration}'");
                    Logger.Debug("[MigrateQrSetupSettings] Exit end");
                }
                catch (Exception exception)
                {
                    Logger.Error("[MigrateQrSetupSettings] An exception was caught during migration task!", exception);
                }
            }
        }
        /// <summary>
        /// Merges one retention media-type flag into the global section: if the key already exists,
        /// the result is "1" when either the stored or the station value is "1", else "0"; if the
        /// key is absent, the station value is taken as is, even when it is empty. Example: stored
        /// "0" and station "1" give "1"; stored "0" and station "" give "0".
        /// </summary>
        private void MergeForgetableType(SerializableDictionary<string, string> siFileDbIniEmigrationSection, string forgetableTypeKey, string actualForgetableType)
        {
            if (siFileDbIniEmigrationSection.ContainsKey(forgetableTypeKey))
            {
                // Only the exact text "1" counts as switched on. Any other stored or station
                // value, such as "0" or "", results in "0".
                if (siFileDbIniEmigrationSection[forgetableTypeKey] == "1" || actualForgetableType == "1") siFileDbIniEmigrationSection[forgetableTypeKey] = "1";
                else siFileDbIniEmigrationSection[forgetableTypeKey] = "0";
            }
            else siFileDbIniEmigrationSection[forgetableTypeKey] = actualForgetableType;
        }
        #endregion
    }
}
