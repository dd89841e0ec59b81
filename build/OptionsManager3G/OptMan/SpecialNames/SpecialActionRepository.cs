/*
 * Copies legacy order-exchange settings from ini files into the station-specific configuration
 * store. The public sync method runs two steps. The first reads the incoming mailbox settings from
 * sifiledb.ini plus one flag from a second ini file and stores a SlidaConfiguration. The second
 * turns each OffManName entry of the OfficeManagement section into an
 * OrderProductionConfigurationItem and stores them together as one OrderProductionConfiguration.
 * Flags count as set only when their text is exactly "1". Both steps log and rethrow any
 * exception, while a single bad partner is only logged and skipped.
 */
using System;
using System.IO;
using System.Linq;

using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Tools.Documents;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Slida;

namespace SIDEXISNG.OptMan.SpecialNames
{
    public class SpecialActionRepository
    {
        /// <summary>
        /// Turns the bare ini file names into the FilePath objects that are opened.
        /// </summary>
        private readonly FileSystemFacade _fileSystemFacade;

        private readonly ILogger _logger;

        /// <summary>
        /// The target store; both steps write their result here through
        /// StoreStationSpecificConfigurationFor.
        /// </summary>
        private readonly IFenterixCategorizedConfiguration _configuration;

        public SpecialActionRepository(FileSystemFacade fileSystemFacade,
                                       IFenterixCategorizedConfiguration configuration,
                                       ILoggerService loggerService)
        {
            _fileSystemFacade = fileSystemFacade;
            _configuration = configuration;

            _logger = loggerService.GetLogger(GetType());
        }

        /// <summary>
        /// Runs the mailbox step before the partner step. A disabled or incomplete mailbox setup
        /// only returns early, so the partner step still runs. An exception in the mailbox step is
        /// rethrown, and then the partner step does not run.
        /// </summary>
        public void SyncSLIDASettingsToSidexis4()
        {
            SyncInMailslotToSidexis4();
            SyncCommunicationPartnersToSidexis4();
        }

        /// <summary>
        /// Reads the incoming mailbox settings. It stops without storing anything when [Location]
        /// Net is "0" or cannot be read, or when [FromStation0] File is missing or empty. Otherwise
        /// it opens the second ini file for one more flag and stores the combined
        /// SlidaConfiguration.
        /// </summary>
        private void SyncInMailslotToSidexis4()
        {
            try
            {
                string sifiledbIniFilePath = "sifiledb.ini";
                FilePath sifiledbFilePath = _fileSystemFacade.BuildFilePath(sifiledbIniFilePath);
                using (Stream sifiledbIniFileStream = sifiledbFilePath.VerifyReadableStream())
                {
                    // read sifiledb.ini
                    var documentSifileDbIni = sifiledbIniFileStream.LoadIniDocument();

                    var locationNet = ReadSingleValueWithDefault(documentSifileDbIni, "Location", "Net", "0");

                    // Only the exact text "0" disables input; any other value, such as "1" or "2",
                    // lets the sync continue.
                    if (locationNet.Equals("0"))
                    {
                        _logger.Info("[SpecialActionRepository/SyncInMailslotToSidexis4] SLIDA input is disabled. Nothing to to. => Exit");
                        return;
                    }

                    // The empty default means a missing key ends the step through the empty check
                    // below.
                    var mailboxFile = ReadSingleValueWithDefault(documentSifileDbIni, "FromStation0", "File", string.Empty);

                    var singleOrderAccept = ReadSingleValueWithDefault(documentSifileDbIni, "Dialogues", "AutoSelectSingleReq", "0");

                    var ordersCanBeAcceptedHere = ReadSingleValueWithDefault(documentSifileDbIni, "MultiStations", "GetRequest", "0");

                    if (mailboxFile.IsNullOrEmpty())
                    {
                        _logger.Error("[SpecialActionRepository/SyncInMailslotToSidexis4] Could not read SLIDA input file from sifiledb.ini. => Exit");
                        return;
                    }

                    // read sidexis.ini
                    var sidexisIniFilePath = "sidexis.ini";
                    var sidexisFilePath = _fileSystemFacade.BuildFilePath(sidexisIniFilePath);
                    // The second file is opened inside the first using block, so both streams stay
                    // open while the configuration is built and stored.
                    using (Stream sidexisIniFileStream = sidexisFilePath.VerifyReadableStream())
                    {
                        var documentSidexisIni = sidexisIniFileStream.LoadIniDocument();
                        // AutoGetTakeReq in the [CONFIG] section of the second file is the only
                        // value not taken from sifiledb.ini; a missing key reads as "0", so the
                        // flag is false.
                        var acceptOrdersAfterPatientLogin = ReadSingleValueWithDefault(documentSidexisIni, "CONFIG", "AutoGetTakeReq", "0");

                        // Each flag becomes true only for the exact text "1"; "0", "yes" or " 1"
                        // all give false.
                        var input = new SlidaConfiguration
                        {
                            MailboxFile = mailboxFile,
                            SingleOrderAccept = singleOrderAccept.Equals("1"),
                            OrdersCanBeAcceptedHere = ordersCanBeAcceptedHere.Equals("1"),
                            AcceptOrdersAfterPatientLogin = acceptOrdersAfterPatientLogin.Equals("1")
                        };

                        // The store happens before the logging, so the log lines below appear only
                        // after a successful store.
                        _configuration.StoreStationSpecificConfigurationFor(input);

                        // log results
                        _logger.Info("[SpecialActionRepository/SyncInMailslotToSidexis4] The following values were found:");
                        _logger.Info($"[SpecialActionRepository/SyncInMailslotToSidexis4] [FromStation0]  File                             = '{mailboxFile}'");
                        _logger.Info($"[SpecialActionRepository/SyncInMailslotToSidexis4] [Dialogues]     AutoSelectSingleReq              = '{singleOrderAccept}'");
                        _logger.Info($"[SpecialActionRepository/SyncInMailslotToSidexis4] [MultiStations] GetRequest                       = '{ordersCanBeAcceptedHere}'");

                        _logger.Info("[SpecialActionRepository/SyncInMailslotToSidexis4] From these values the following slidaConfiguration object was created:");
                        _logger.Info($"[SpecialActionRepository/SyncInMailslotToSidexis4] slidaConfiguration.MailboxFile                   = '{input.MailboxFile}'");
                        _logger.Info($"[SpecialActionRepository/SyncInMailslotToSidexis4] slidaConfiguration.SingleOrderAccept             = '{input.SingleOrderAccept}'");
                        _logger.Info($"[SpecialActionRepository/SyncInMailslotToSidexis4] slidaConfiguration.OrdersCanBeAcceptedHere       = '{input.OrdersCanBeAcceptedHere}'");
                        _logger.Info($"[SpecialActionRepository/SyncInMailslotToSidexis4] slidaConfiguration.AcceptOrdersAfterPatientLogin = '{input.AcceptOrdersAfterPatientLogin}'");

                        _logger.Debug("[SpecialActionRepository/SyncInMailslotToSidexis4] Exit end");
                    }
                }
            }
            catch (Exception exception)
            {
                // Failures in opening or loading either file, or in storing the result, end up
                // here and are rethrown after logging.
                _logger.Error("[SpecialActionRepository/SyncInMailslotToSidexis4] An exception was caught during synchronizing mailslot settings with Sidexis 4", exception);
                throw;
            }
        }

        /// <summary>
        /// Builds one OrderProductionConfiguration from all partner entries. Partners whose item
        /// cannot be built are left out, so the stored list can be shorter than the number of
        /// entries, or even empty.
        /// </summary>
        private void SyncCommunicationPartnersToSidexis4()
        {
            try
            {
                string sifiledbIniFilePath = "sifiledb.ini";
                FilePath sifiledbFilePath = _fileSystemFacade.BuildFilePath(sifiledbIniFilePath);
                using (Stream sifiledbIniFileStream = sifiledbFilePath.VerifyReadableStream())
                {
                    // read sifiledb.ini
                    var documentSifileDbIni = sifiledbIniFileStream.LoadIniDocument();

                    // OffManConnected alone gates this step; only the exact text "0" or an
                    // unreadable key stops it, and any other text continues.
                    var officeManagementConnected = ReadSingleValueWithDefault(documentSifileDbIni, "OfficeManagement", "OffManConnected", "0");

                    if (officeManagementConnected.Equals("0"))
                    {
                        _logger.Info("[MigrateSlidaOutputSettings] OffManConnected == 0. Nothing to to. => Exit");
                        return;
                    }

                    // The section is read as one text block so that entry names, and not just
                    // known keys, can be found. A missing section gives the empty default, which
                    // ends the step below.
                    var officeManagementValues = ReadCompleteSectionWithDefault(documentSifileDbIni, "OfficeManagement", string.Empty);

                    if (officeManagementValues.IsNullOrEmpty())
                    {
                        _logger.Error("[MigrateSlidaOutputSettings] Could not read section 'OfficeManagement' from sifiledb.ini => Exit");
                        return;
                    }

                    // determine all communication partners
                    var offManNames = officeManagementValues.Split('\n')
                        .Where(item => item.StartsWith("OffManName"))
                        .ToList();

                    var orderProductionConfiguration = new OrderProductionConfiguration();

                    // Example: the line "OffManName2=Lab" yields an item built from section [Lab],
                    // with the mailbox file taken from [ToStation2]. Entries keep their order in
                    // the section, and a null item is skipped.
                    foreach (var offManNameEntry in offManNames)
                    {
                        var orderProductionConfigurationItem = CreateOrderProductConfigurationItem(offManNameEntry, documentSifileDbIni);
                        if (orderProductionConfigurationItem != null)
                        {
                            orderProductionConfiguration.OrderProductionConfigurationItems.Add(orderProductionConfigurationItem);
                        }
                    }

                    // The configuration is stored even when every entry was skipped, which writes
                    // an empty item list.
                    _configuration.StoreStationSpecificConfigurationFor<OrderProductionConfiguration>(orderProductionConfiguration);

                    _logger.Debug("[MigrateSlidaOutputSettings] Exit end");
                }
            }
            catch (Exception exception)
            {
                _logger.Error("[SpecialActionRepository/SyncCommunicationPartnersToSidexis4] An exception was caught during synchronizing communication partner settings with Sidexis 4", exception);
                throw;
            }
        }

        /// <summary>
        /// Builds one partner item from an entry of the form "OffManNameN=Section". It returns null
        /// when the entry does not split into exactly two parts at '=', when no mailbox file is
        /// found for station N, when N is 36, or when any step throws, for example on a missing
        /// partner section or an unknown DICOMDIR name. Such an exception is logged, not rethrown,
        /// so the other partners are still processed.
        /// </summary>
        private OrderProductionConfigurationItem CreateOrderProductConfigurationItem(string offManNameEntry, IniDocument documentSifileDbIni)
        {
            try
            {
                _logger.Debug("[CreateOrderProductConfigurationItem] Enter");

                // Splitting an entry such as "OffManName3=Lab" on '=' gives the name part, used
                // for the station number, and the partner's section name.
                var offManNameEntryTokens = offManNameEntry.Split('=');

                // A value that itself contains '=' also gives more than two parts, and the entry
                // is dropped.
                if (offManNameEntryTokens.Count() != 2)
                {
                    _logger.Error(
                        $"[CreateOrderProductConfigurationItem] The OffManNameEntry '{offManNameEntry}' could not be separated into two parts.");
                    return null;
                }

                // Read the mailboxFileName from corresponding station:
                var mailboxFileName = GetSlidaFileNameFromOffManNameEntry(offManNameEntryTokens[0], documentSifileDbIni);

                // It is possible that this offManName is broken. In this case we just return null
                if (mailboxFileName.IsNullOrEmpty())
                {
                    _logger.Error("[CreateOrderProductConfigurationItem] GetSlidaFileNameFromOffManNameEntry returned with error.");
                    return null;
                }

                // The mailbox lookup runs before this check, so an entry numbered 36 that has no
                // mailbox file is logged as an error rather than as skipped.
                const int SIROECTLNUMBER = 36;

                if (ExtractNumberFromOffManName(offManNameEntryTokens[0]) == SIROECTLNUMBER)
                {
                    _logger.Info("[CreateOrderProductConfigurationItem] Skipping SiRoeCtl partner entry.");
                    return null;
                }

                // Now, we can build up our item:
                var sectionName = offManNameEntryTokens[1];
                // The section name is the text after '=' as it stands, so any surrounding spaces
                // become part of the name that is looked up and stored as PartnerName.
                var sectionContent = documentSifileDbIni.ReadCompleteSection(sectionName);
                var keyValuePairs = sectionContent.Split('\n').ToList();

                // Define default values in case the specific key does not exist in the ini-file
                var isAccounting = "0";
                var isPatientDataBase = "0";
                var isImageExchange = "0";
                var automaticallyReceivesCopy = "0";
                var reportInternalIdIfExternalIsMissing = "0";
                var integratePatientNameInImageFileName = "0";
                var optManCanBeAccessedByProgramChange = "0";
                var nameAndPathOfSoftware = string.Empty;
                var windowClassName = string.Empty;
                var receiveVolume = string.Empty;
                var dicomDir = string.Empty;
                var faceScanXGAfterParsing = "0";
                var externalManufacturer = "0";
                var externalManufacturerProfile = string.Empty;

                // Every line is tested against every key, and each match overwrites the running
                // value. When a key appears twice, the last line wins; keys that never match keep
                // the defaults set above.
                foreach (var keyValuePair in keyValuePairs)
                {
                    isAccounting = GetValueFromKey(keyValuePair, "MakesMoney", isAccounting);
                    isPatientDataBase = GetValueFromKey(keyValuePair, "HasPatient", isPatientDataBase);
                    isImageExchange = GetValueFromKey(keyValuePair, "Analyst", isImageExchange);
                    automaticallyReceivesCopy = GetValueFromKey(keyValuePair, "AutoMailNew", automaticallyReceivesCopy);
                    reportInternalIdIfExternalIsMissing = GetValueFromKey(keyValuePair, "UseAlsoManualID", reportInternalIdIfExternalIsMissing);
                    integratePatientNameInImageFileName = GetValueFromKey(keyValuePair, "PatientInFilename", integratePatientNameInImageFileName);

                    optManCanBeAccessedByProgramChange = GetValueFromKey(keyValuePair, "TaskSwitch", optManCanBeAccessedByProgramChange);
                    nameAndPathOfSoftware = GetValueFromKey(keyValuePair, "TaskPath", nameAndPathOfSoftware);

                    windowClassName = GetValueFromKey(keyValuePair, "WndClass", windowClassName);
                    receiveVolume = GetValueFromKey(keyValuePair, "ReceiveVolume", receiveVolume);
                    dicomDir = GetValueFromKey(keyValuePair, "DICOMDIR", dicomDir);
                    faceScanXGAfterParsing = GetValueFromKey(keyValuePair, "FaceScan", faceScanXGAfterParsing);

                    externalManufacturer = GetValueFromKey(keyValuePair, "ExternalManufacturer", externalManufacturer);
                    externalManufacturerProfile = GetValueFromKey(keyValuePair, "ExternalManufacturerProfile", externalManufacturerProfile);
                }

                // An empty DICOMDIR gives the enum's default value. Enum.Parse ignores case but
                // throws for an unknown name, and the catch below then drops this partner. An
                // unusable ReceiveVolume falls back to AsExternalRecord.
                var outputItem = new OrderProductionConfigurationItem
                {
                    IsAccounting = isAccounting.Equals("1"),
                    IsPatientDataBase = isPatientDataBase.Equals("1"),
                    IsImageExchange = isImageExchange.Equals("1"),
                    AutomaticallyReceivesCopy = automaticallyReceivesCopy.Equals("1"),

                    ReportInternalIdIfExternalIsMissing = reportInternalIdIfExternalIsMissing.Equals("1"),
                    PartnerName = sectionName,
                    MailboxFilename = mailboxFileName,
                    CanBeAccessedByProgramChange = optManCanBeAccessedByProgramChange.Equals("1"),
                    NameAndPathOfSoftware = nameAndPathOfSoftware,
                    WindowClassName = windowClassName,
                    IntegratePatientNameInImageFileName = integratePatientNameInImageFileName.Equals("1"),

                    Slida3DExportFileFormatOption = dicomDir.IsNullOrEmpty()
                                                        ? default(Slida3DExportFileFormatOption)
                                                        : (Slida3DExportFileFormatOption)Enum.Parse(typeof(Slida3DExportFileFormatOption), dicomDir, true),

                    ExportFileFormatFacescanObj = faceScanXGAfterParsing.Equals("1"),

                    EnableThirdPartyVolumeExport = externalManufacturer.Equals("1"),
                    ThirdPartyVolumeExportProfileName = externalManufacturerProfile,
                    SlidaExportOption = SIDEXISNG.OptMan.Util.SlidaXGToSidexis4Converter.TryConvertSlidaExportOption(receiveVolume, SlidaExportOption.PartnerCanReceiveVolume)
                };

                // The raw strings are logged first and the converted properties after them, so the
                // log shows both input and result side by side.
                _logger.Info($"[CreateOrderProductConfigurationItem] The following values have been determined for partner with name '{sectionName}':");
                _logger.Info($"[CreateOrderProductConfigurationItem] MakesMoney                          = '{isAccounting}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] HasPatient                          = '{isPatientDataBase}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] Analyst                             = '{isImageExchange}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] AutoMailNew                         = '{automaticallyReceivesCopy}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] UseAlsoManualID                     = '{reportInternalIdIfExternalIsMissing}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] PatientInFilename                   = '{integratePatientNameInImageFileName}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] mailboxFileName                     = '{mailboxFileName}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] TaskSwitch                          = '{optManCanBeAccessedByProgramChange}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] TaskPath                            = '{nameAndPathOfSoftware}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] WndClass                            = '{windowClassName}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] ReceiveVolume                       = '{receiveVolume}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] DicomDir                            = '{dicomDir}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] FaceScan                            = '{faceScanXGAfterParsing}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] ExternalManufacturer                = '{externalManufacturer}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] ExternalManufacturerProfile         = '{externalManufacturerProfile}'");

                _logger.Info("[CreateOrderProductConfigurationItem] With these values, the following item has been constructed:");
                _logger.Info($"[CreateOrderProductConfigurationItem] IsAccounting                        = '{outputItem.IsAccounting}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] IsPatientDataBase                   = '{outputItem.IsPatientDataBase}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] IsImageExchange                     = '{outputItem.IsImageExchange}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] AutomaticallyReceivesCopy           = '{outputItem.AutomaticallyReceivesCopy}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] ReportInternalIdIfExternalIsMissing = '{outputItem.ReportInternalIdIfExternalIsMissing}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] PartnerName                         = '{outputItem.PartnerName}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] MailboxFilename                     = '{outputItem.MailboxFilename}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] CanBeAccessedByProgramChange        = '{outputItem.CanBeAccessedByProgramChange}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] NameAndPathOfSoftware               = '{outputItem.NameAndPathOfSoftware}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] WindowClassName                     = '{outputItem.WindowClassName}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] IntegratePatientNameInImageFileName = '{outputItem.IntegratePatientNameInImageFileName}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] SlidaExportOption                   = '{outputItem.SlidaExportOption}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] Slida3DExportFileFormatOption       = '{outputItem.Slida3DExportFileFormatOption}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] ExportFileFormatFacescanObj         = '{outputItem.ExportFileFormatFacescanObj}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] EnableThirdPartyVolumeExport        = '{outputItem.EnableThirdPartyVolumeExport}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] ThirdPartyVolumeExportProfileName   = '{outputItem.ThirdPartyVolumeExportProfileName}'");

                _logger.Debug("[CreateOrderProductConfigurationItem] Exit end");

                return outputItem;
            }
            catch (Exception exception)
            {
                // The exception is logged and swallowed; the null returned below then drops only
                // this partner.
                _logger.Error("[CreateOrderProductConfigurationItem] An exception was caught!", exception);
            }

            return null;
        }

        /// <summary>
        /// Maps an entry name to its station section: "OffManName4" gives [ToStation4], a bare
        /// "OffManName" gives [ToStation1], and that section's File value is returned. Any
        /// exception, such as one from a non-numeric suffix or a failed read, is logged and yields
        /// an empty string, which the caller treats as a broken entry.
        /// </summary>
        private string GetSlidaFileNameFromOffManNameEntry(string offManName, IniDocument documentSifileDbIni)
        {
            _logger.Debug("[GetSlidaFileNameFromOffManNameEntry] Enter");

            var mailboxFileName = string.Empty;

            try
            {
                // Read the mailboxFileName from corresponding station:
                var stationNumber = ExtractNumberFromOffManName(offManName);
                var stationName = $"ToStation{stationNumber}";
                mailboxFileName = documentSifileDbIni.ReadSingleValue(stationName, "File");

                _logger.Debug("[GetSlidaFileNameFromOffManNameEntry] Exit end");
            }
            catch (Exception exception)
            {
                _logger.Error("[GetSlidaFileNameFromOffManNameEntry] An exception was caught!", exception);
            }

            return mailboxFileName;
        }

        /// <summary>
        /// Removes every "OffManName" occurrence and parses the rest: "OffManName12" gives 12 and
        /// "OffManName" gives 1. Convert.ToInt32 throws FormatException for text such as
        /// "OffManNameX" and OverflowException for values beyond the int range; the callers' catch
        /// blocks absorb these.
        /// </summary>
        private int ExtractNumberFromOffManName(string offManName)
        {
            _logger.Info("[ExtractNumberFromOffManName] Enter");
            offManName = offManName.Replace("OffManName", string.Empty);

            var offManNumber = offManName != string.Empty
                                   ? Convert.ToInt32(offManName)
                                   : 1;

            _logger.Info($"[ExtractNumberFromOffManName] Extracted offManNumber = '{offManNumber}'");
            _logger.Info("[ExtractNumberFromOffManName] Exit end");

            return offManNumber;
        }

        #region INI-Reader Helper Methods

        /// <summary>
        /// Returns the stored value, or defaultValue when the read throws for any reason; that case
        /// is logged as a warning, not an error.
        /// </summary>
        private string ReadSingleValueWithDefault(IniDocument iniDocument, string sectionName, string keyName, string defaultValue)
        {
            try
            {
                return iniDocument.ReadSingleValue(sectionName, keyName);
            }
            catch (Exception)
            {
                _logger.Warn($"[ReadSingleValueWithDefault] Value of [{sectionName}] '{keyName}' was not found. Returning default value '{defaultValue}' instead.");
                return defaultValue;
            }
        }

        /// <summary>
        /// Same pattern for a whole section: the section text, or defaultValue if the read throws.
        /// </summary>
        private string ReadCompleteSectionWithDefault(IniDocument iniDocument, string sectionName, string defaultValue)
        {
            try
            {
                return iniDocument.ReadCompleteSection(sectionName);
            }
            catch (Exception)
            {
                _logger.Warn($"[SpecialActionRepository/ReadCompleteSectionWithDefault] Value of section [{sectionName}] was not found. Returning default value '{defaultValue}' instead.");

                return defaultValue;
            }
        }

        /// <summary>
        /// Returns the value of one "key=value" line when its key matches exactly, case-sensitive
        /// and without trimming; otherwise it returns defaultValue. Example: "Analyst=1" with key
        /// "Analyst" gives "1". "Analyst = 1", "analyst=1" and "TaskPath=C:\a=b" all give the
        /// default, the last because it splits into three parts.
        /// </summary>
        private string GetValueFromKey(string keyValuePair, string key, string defaultValue)
        {
            var value = defaultValue;

            // split keyValuePair into key + value
            var tokenedPair = keyValuePair.Split('=');

            if (tokenedPair.Length == 2 && tokenedPair[0].Equals(key))
            {
                value = tokenedPair[1];
            }

            return value;
        }

        #endregion
    }
}
