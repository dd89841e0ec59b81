/*
 * Runs a one-time migration in two phases and keeps its progress as an EO2RawDataMigrationStateDto
 * under a fixed settings key. MigrateMetadataSync defines namespaces and builds gateways for
 * quality-check and device data. It then calls IterateMetaData.DoMigrateSync twice, first without
 * a facade and then with one. It saves ErrorDetected after either pass that returns errors, and
 * SyncCompleted after a clean second pass. MigrateMetadataAsync needs a saved state and returns
 * early for the states listed in its comments; otherwise it marks AsyncStarted, migrates
 * image-related data through further gateways and marks AsyncCompleted. The static error list is
 * written into every saved state.
 */
using Evvovik.Acquisition.Common.Utils;
using Evvovik.Api.AppServices.V2.Client;
using Evvovik.Api.Common.V1;
using Evvovik.Api.Common.V1.CoreServices;
using Evvovik.Api.Common.V1.Metadata;
using Evvovik.Api.Common.V1.ServerMigration;
using Evvovik.Api.Common.V1.Settings;
using Evvovik.EO2RawDataMigration.Dto;
using System;
using System.Collections.Generic;

namespace Evvovik.EO2RawDataMigration
{
    public class ServerMigrationStub : IServerMigrationStub
    {
        /// <summary>
        /// Static, so its value is shared by all instances and lasts between calls within the
        /// process; SaveState stores whatever list it holds at the moment of saving.
        /// </summary>
        private static List<string> _errorList = new List<string>();

        public void MigrateMetadataSync(ILogger logger, IDomainModelQueryService domainModelQueryService, INamespaceDefiner namespaceDefiner, INamespaceLocator namespaceLocator, ISettingsGateway settingsGateway, string appServicesEndpoint)
        {
            if (settingsGateway == null) throw new ArgumentNullException("settingsGateway");
            if (logger == null) throw new ArgumentNullException("logger");
            if (namespaceLocator == null) throw new ArgumentNullException("namespaceLocator");

            SetupNamespaces.Define(namespaceDefiner);

            var State = settingsGateway.TryLoad<EO2RawDataMigrationStateDto>(MigrationConfig.ISettingsGatewayKey);

            // A missing state, NotStarted, SyncStarted or ErrorDetected lets the sync run; any other saved
            // state means sync already ran and it returns without work.
            if (State != null && State.State != MigrationStateEnum.NotStarted && State.State != MigrationStateEnum.ErrorDetected && State.State != MigrationStateEnum.SyncStarted)
            {
                logger.Info("Exitting sync migration due to state {0}", State);
                return;
            }

            logger.Info("Eo2RawDataMigration: sync started");

            logger.Info("Eo2RawDataMigration: logger={0}, settingsGatewayKey=\"{1}\".", logger, MigrationConfig.ISettingsGatewayKey);
            
            // The facade is built before the first pass but only handed to the second one.
            var fenterixFacade = CreateFenterixFacade(appServicesEndpoint);

            var qualityCheckListResultNamespace = namespaceLocator.GetNamespaceFor(Acquisition.Common.Defines.Sidexis.QualityCheckListResult.NAMESPACE);
            // Each gateway pairs a device-service type with a stored type; the GetId method group
            // picks the overload whose parameter matches the first type argument, which supplies
            // the Guid key.
            var qualityCheckListResultGateway = qualityCheckListResultNamespace.CreateGateway<VelnoLin.Api.DeviceService.V2.Types.QualityCheckInfo, Acquisition.Common.Defines.Sidexis.QualityCheckListResult>(GetId);
            
            var qualityCheckInfoNamespace = namespaceLocator.GetNamespaceFor(Acquisition.Common.Order.R1.QualityCheckInfo.NAMESPACE);
            var qualityCheckInfoGateway = qualityCheckInfoNamespace.CreateGateway<VelnoLin.Api.DeviceService.V2.Types.QualityCheckInfo, Acquisition.Common.Order.R1.QualityCheckInfo>(GetId);
            
            var deviceNamespace = namespaceLocator.GetNamespaceFor(Acquisition.Common.Defines.Device.NAMESPACE);
            
            var deviceGateway = deviceNamespace.CreateGateway<VelnoLin.Api.DeviceService.V2.Types.DeviceInfo, Acquisition.Common.Defines.Device>(GetId);

            var dryRunIterateMetaData = new IterateMetaData(logger);

            // First pass: no facade and true as the last argument. Its result is assigned to the
            // static list before SaveState, so a saved ErrorDetected carries these errors and the
            // second pass never starts.
            _errorList = dryRunIterateMetaData.DoMigrateSync(domainModelQueryService, appServicesEndpoint, null, qualityCheckListResultGateway, qualityCheckInfoGateway, deviceGateway, true);

            if (_errorList.Count > 0)
            {
                SaveState(settingsGateway, MigrationStateEnum.ErrorDetected);
                logger.Error("Errors detected during dry run. Exitting!");
                return;
            }
            
            // Only a missing state is saved as SyncStarted. On a retry the old state stays stored
            // until the second pass ends, e.g. a prior ErrorDetected remains saved until
            // SyncCompleted or a new ErrorDetected replaces it.
            if (State == null)
            {
                SaveState(settingsGateway, MigrationStateEnum.SyncStarted);
            }
            else
            {
                logger.Warn("Eo2RawDataMigration: Trying again, previous run resulted in: {0}", State.State);
            }

            var iterateMetaData = new IterateMetaData(logger);
            // Second pass with the facade and false, reusing the same gateways.
            _errorList = iterateMetaData.DoMigrateSync(domainModelQueryService, appServicesEndpoint, fenterixFacade, qualityCheckListResultGateway, qualityCheckInfoGateway, deviceGateway, false);
            
            if (_errorList.Count > 0)
            {
                SaveState(settingsGateway, MigrationStateEnum.ErrorDetected);
                logger.Error("Errors detected during sync data migration. Exitting!");
                return;
            }

            SaveState(settingsGateway, MigrationStateEnum.SyncCompleted);            
                        
            logger.Info("Eo2RawDataMigration: sync completed");
        }        

        /// <summary>
        /// Async pass over image data; it only runs after a sync that reached a state other than
        /// NotStarted, SyncStarted or ErrorDetected.
        /// </summary>
        public void MigrateMetadataAsync(ILogger logger, IDomainModelQueryService domainModelQueryService, INamespaceDefiner namespaceDefiner, INamespaceLocator namespaceLocator, Api.Common.V1.Settings.ISettingsGateway settingsGateway, string appServicesEndpoint)
        {
            if (settingsGateway == null) throw new ArgumentNullException("settingsGateway");
            if (logger == null) throw new ArgumentNullException("logger");
            if (namespaceLocator == null) throw new ArgumentNullException("namespaceLocator");
            
            // The state written by MigrateMetadataSync decides whether this method does any work.
            var state = settingsGateway.TryLoad<EO2RawDataMigrationStateDto>(MigrationConfig.ISettingsGatewayKey);

            // We need the state from the sync call before async can be called
            if (state == null)
            {
                throw new InvalidOperationException("MigrateMetadataAsync called before Sync.");
            }

            // Completed, never started, unfinished sync and failed runs all return quietly, so calling this again
            // is harmless.
            if (state.State == MigrationStateEnum.AsyncCompleted)
            {
                return;
            }

            if (state.State == MigrationStateEnum.NotStarted)
            {
                return;
            }

            if (state.State == MigrationStateEnum.ErrorDetected || state.State == MigrationStateEnum.SyncStarted)
            {
                return;
            }
            
            if (state.State == MigrationStateEnum.AsyncStarted)
            {
                // We'll always start the process here.
                logger.Warn("Eo2RawDataMigration MigrateMetadataAsync: Trying again, previous run resulted in: {0}", state.State);
            }
            
            logger.Info("Eo2RawDataMigration async started");

            var fenterixFacade = CreateFenterixFacade(appServicesEndpoint);

            var rawImageDtoNamespace = namespaceLocator.GetNamespaceFor(Acquisition.SidexisServer.DTOs.R1.RawImageDTO.NAMESPACE);
            var rawImageDtoGateway = rawImageDtoNamespace.CreateGateway<SetupNamespaces.IScanModel, Acquisition.SidexisServer.DTOs.R1.RawImageDTO>(GetId, true);

            var scanDataDtoNamespace = namespaceLocator.GetNamespaceFor(Acquisition.Common.DTOs.ScanDataDTO.NAMESPACE);
            var scanDataDtoGateway = scanDataDtoNamespace.CreateGateway<SetupNamespaces.IScanModel, Acquisition.Common.DTOs.ScanDataDTO>(GetId);

            var metaDataNamespace = namespaceLocator.GetNamespaceFor(Acquisition.Common.Defines.Media.ImageMetaData.NAMESPACE);
            var metaDataGateway = metaDataNamespace.CreateGateway<SetupNamespaces.IRasterImageModel, Acquisition.Common.Defines.Media.ImageMetaData>(GetId);

            var snapNamespace = namespaceLocator.GetNamespaceFor(Acquisition.Common.DTOs.SnapshotBasicDTO.NAMESPACE);
            var snapGateway = snapNamespace.CreateGateway<SetupNamespaces.IRasterImageModel, Acquisition.Common.DTOs.SnapshotBasicDTO>(GetId);

            var snapEditorNamespace = namespaceLocator.GetNamespaceFor(Acquisition.Common.DTOs.SnapshotEditorDTO.NAMESPACE);
            var snapEditorGateway = snapEditorNamespace.CreateGateway<SetupNamespaces.IRasterImageModel, Acquisition.Common.DTOs.SnapshotEditorDTO>(GetId);
            
            // Saved before the work, so a run that is interrupted leaves AsyncStarted behind,
            // which the checks above let through on the next call, with a warning.
            SaveState(settingsGateway, MigrationStateEnum.AsyncStarted);

            var iterateMetaData = new IterateMetaData(logger);
            iterateMetaData.DoMigrateAsync(domainModelQueryService, fenterixFacade, rawImageDtoGateway, scanDataDtoGateway, snapGateway, snapEditorGateway, metaDataGateway);
            
            // Saved whenever DoMigrateAsync returns without throwing; no error list is checked
            // here, and the saved list is whatever the static field holds at that point.
            SaveState(settingsGateway, MigrationStateEnum.AsyncCompleted);
                        
            logger.Info("Eo2RawDataMigration: async completed");
        }

        private static void SaveState(ISettingsGateway settingsGateway, MigrationStateEnum state)
        {
            // Each save replaces the whole DTO under the same key, pairing the given state with
            // the current static error list.
            settingsGateway.Save(MigrationConfig.ISettingsGatewayKey, new EO2RawDataMigrationStateDto { State = state, ErrorList = _errorList });
        }

        /// <summary>
        /// A new facade is built on each call, addressed through the given endpoint.
        /// </summary>
        private static ServiceFacade CreateFenterixFacade(string appServicesEndpoint)
        {
            var addressHelper = new AddressHelper(appServicesEndpoint);
            return new ServiceFacade(addressHelper);
        }

        /// <summary>
        /// These overloads supply the Guid key for each gateway's model type; overload resolution
        /// picks one from the gateway's first type argument.
        /// </summary>
        internal static Guid GetId(VelnoLin.Api.DeviceService.V2.Types.QualityCheckInfo qualityCheckInfo)
        {
            return qualityCheckInfo.Guid;
        }

        internal static Guid GetId(VelnoLin.Api.DeviceService.V2.Types.DeviceInfo deviceInfo)
        {
            return deviceInfo.Guid;
        }

        internal static Guid GetId(SetupNamespaces.IScanModel scanModel)
        {
            return scanModel.Guid;
        }

        internal static Guid GetId(SetupNamespaces.IRasterImageModel rasterImageModel)
        {
            return rasterImageModel.Guid;
        }
    }
}
