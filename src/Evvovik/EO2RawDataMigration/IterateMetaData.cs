/*
 * Moves legacy metadata attached to devices, quality checks and media into the store behind a
 * ServiceFacade. Each legacy object is converted with Migrate.MigrateObject and its old entry is
 * deleted only after the new one was stored. The sync path walks the devices returned by the
 * device service: it migrates each device's own metadata, may change its device UID, then walks
 * the quality checks of its hardware sets and their direct children. The async path walks every
 * media GUID of every patient and migrates scan, raster image and raw image metadata. Both paths
 * write through StoreMetadataWrapper and share the _readOnlyTestMode flag and the _storeCount
 * counter, so in a dry run data is loaded and converted but nothing is written or deleted.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using Evvovik.Api.AppServices.V2.Client;
using Evvovik.Api.AppServices.V2.Types.Metadata;
using Evvovik.Api.Common.V1.CoreServices;
using Evvovik.Api.Common.V1.Metadata;
using Evvovik.Api.Common.V1.ServerMigration;
using VelnoLin.Api.DeviceService.V2.Client;
using VelnoLin.Api.DeviceService.V2.Types;
using static Evvovik.EO2RawDataMigration.SetupNamespaces;
using Device = Evvovik.Acquisition.Common.Defines.Device;
using ImageMetaData = Evvovik.Acquisition.Common.Defines.Media.ImageMetaData;
using QualityCheckListResult = Evvovik.Acquisition.Common.Defines.Sidexis.QualityCheckListResult;
using RawImageDTO = Evvovik.Acquisition.SidexisServer.DTOs.R1.RawImageDTO;
using ScanDataDTO = Evvovik.Acquisition.Common.DTOs.ScanDataDTO;
using SnapshotBasicDTO = Evvovik.Acquisition.Common.DTOs.SnapshotBasicDTO;
using SnapshotEditorDTO = Evvovik.Acquisition.Common.DTOs.SnapshotEditorDTO;
using DefinesCurrent = Evvovik.Acquisition.Common.DefinesCurrent;
using DTOsCurrent = Evvovik.Acquisition.Common.DTOsCurrent;
using SidexisDTOsCurrent = Evvovik.Acquisition.SidexisServer.DTOsCurrent;
using R1 = Evvovik.Acquisition.Common.Order.R1;
using AddressHelper = VelnoLin.Api.DeviceService.V2.Client.AddressHelper;

namespace Evvovik.EO2RawDataMigration
{


    /// <summary>
    /// Instance state is shared by both public entry points, so calls on one instance must not
    /// overlap: each entry point overwrites the read-only flag, and both add to the same store
    /// counter.
    /// </summary>
    internal class IterateMetaData
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Starts true so nothing is written until an entry point sets it. DoMigrateSync copies its
        /// dryRun argument into it, and DoMigrateAsync always clears it.
        /// </summary>
        private bool _readOnlyTestMode = true; // NEVER set to false outside this class!
        /// <summary>
        /// Counts successful stores across every call on this instance and is never reset, so the
        /// totals logged at the end of a second run include the first run.
        /// </summary>
        private ulong _storeCount;

        /// <summary>
        /// Wraps a bare media GUID so that the same object can be passed to gateways that take
        /// either an IScanModel or an IRasterImageModel.
        /// </summary>
        private class GuidProvider : IScanModel, IRasterImageModel
        {
            public Guid Guid { get; set; }
        }

        public IterateMetaData(ILogger logger)
        {
            // Failing here keeps every later logging call from meeting a null logger.
            if (logger == null)
                throw new ArgumentNullException("logger");

            _logger = logger;
        }

        /// <summary>
        /// Returns one message per device that failed with an exception. Failures inside single
        /// quality checks are only logged and do not appear in the list.
        /// </summary>
        public List<string> DoMigrateSync(
            IDomainModelQueryService domainModelQueryService,
            string appServicesEndpoint,
            ServiceFacade fenterixFacade,
            IMetadataGateway<QualityCheckInfo, QualityCheckListResult> qualityCheckGateway,
            IMetadataGateway<QualityCheckInfo, R1.QualityCheckInfo> qualityCheckInfoGateway,
            IMetadataGateway<DeviceInfo, Device> deviceGateway,
            bool dryRun)
        {
            // With a null facade, a store attempt that got past the read-only check would throw
            // ArgumentNullException. The flag set below makes StoreMetadataWrapper return before
            // that check is reached.
            if (dryRun) fenterixFacade = null;

            var logger = _logger;
            // The flag stays set on the instance after this method returns, until the next entry
            // point overwrites it.
            _readOnlyTestMode = dryRun;

            var migrationLogs = new List<string>();

            var addressInfo = new AddressHelper(appServicesEndpoint);
            IDeviceService deviceServiceProxy = new DeviceServiceProxy(addressInfo);

            var deviceInfos = deviceServiceProxy.GetDevices(MigrationConfig.DeviceTypeFilter, true);

            // A null result aborts the whole run before any device is touched and produces no
            // migration log entries.
            if (deviceInfos == null) throw new NullReferenceException("GetDevices returned null.");

            // LongLength counts null entries too. For example, 5 returned devices with one null
            // entry log "5", but only 4 devices are processed below.
            logger.Info("Eo2RawDataMigration: Processing {0} device(s).", deviceInfos.LongLength);

            foreach (var deviceInfo in deviceInfos.Where(x => x != null))
            {
                try
                {
                    // Exceptions reaching here include an empty serial number, a blank derived
                    // UID, a refusal to overwrite existing metadata and rethrown WebExceptions.
                    HandleDevice(fenterixFacade, deviceInfo, qualityCheckGateway, qualityCheckInfoGateway, deviceGateway, deviceServiceProxy);
                }
                catch (Exception e)
                {
                    var msg = string.Format(CultureInfo.InvariantCulture,
                        "Unable to migrate device {0} with GUID {1} due to exception: {2}",
                        deviceInfo.DeviceUid, deviceInfo.Guid, e.Message);
                    logger.Error(msg, e);
                    migrationLogs.Add(msg);
                    // A failing device is logged and skipped; the remaining devices are still
                    // processed and every message is returned to the caller.
                    continue;
                }
            }

            logger.Info("Eo2RawDataMigration sync: New MetaData stored: {0}", _storeCount);

            return migrationLogs;
        }

        /// <summary>
        /// Always writes for real and returns nothing. Failures are only logged, one message per
        /// failing media or patient.
        /// </summary>
        public void DoMigrateAsync(
            IDomainModelQueryService domainModelQueryService,
            ServiceFacade fenterixFacade,
            IMetadataGateway<IScanModel, RawImageDTO> rawImageDTOGateway,
            IMetadataGateway<IScanModel, ScanDataDTO> scanDataDTOGateway,
            IMetadataGateway<IRasterImageModel, SnapshotBasicDTO> snapshotBasicDTOGateway,
            IMetadataGateway<IRasterImageModel, SnapshotEditorDTO> snapshotEditorDTOGateway,
            IMetadataGateway<IRasterImageModel, ImageMetaData> imageMetaDataGateway)
        {
            _readOnlyTestMode = false;

            // The count expression below calls GetAllMediaGuids once per patient just for logging,
            // so each patient's media list is fetched twice. An exception in that count is not
            // caught and aborts the method before any media is migrated.
            var branchGuids = domainModelQueryService.GetAllPatientGuids();
            _logger.Info("Eo2RawDataMigration: Media count is {0}.", branchGuids.Sum(x => domainModelQueryService.GetAllMediaGuids(x).LongCount()));

            foreach (var branchGuid in branchGuids)
            {
                // Catches failures while fetching or enumerating one patient's media GUIDs, so the
                // remaining patients are still processed.
                try
                {
                    _logger.Debug("Branch: {0}", branchGuid);
                    foreach (Guid mediaGuid in domainModelQueryService.GetAllMediaGuids(branchGuid))
                    {
                        // The three steps run in order. If an earlier step throws, the later steps
                        // are skipped for that media, but the next media is still attempted.
                        try
                        {
                            _logger.Debug("-Media: {0}", mediaGuid);
                            GuidProvider gp = new GuidProvider() { Guid = mediaGuid };

                            // Migrate IScanModel metadata:
                            ProcessIScanModelScanDataDTO(gp, fenterixFacade, scanDataDTOGateway);

                            // Migrate RasterImageModel-Metadata:
                            ProcessIRasterImageModel(imageMetaDataGateway, gp, fenterixFacade, snapshotBasicDTOGateway, snapshotEditorDTOGateway);

                            // Migrate IScanModel rawimagedto
                            ProcessIScanModelRawImageDTO(gp, fenterixFacade, rawImageDTOGateway);
                        }
                        catch (Exception e)
                        {
                            string msg = string.Format(CultureInfo.InvariantCulture, "Unable to migrate media {0} due to exception:\r\n{1}", mediaGuid, e.Message);
                            _logger.Error(msg, e);
                        }
                    }
                }
                catch (Exception e)
                {
                    string msg = string.Format(CultureInfo.InvariantCulture, "Unable to get media guids for patient {0} due to exception:\r\n{1}", branchGuid, e.Message);
                    _logger.Error(msg, e);
                }
            }
            _logger.Info("Eo2RawDataMigration async: New MetaData stored: {0}", _storeCount);
        }

        private void HandleDevice(
            ServiceFacade fenterixFacade,
            DeviceInfo deviceInfo,
            IMetadataGateway<QualityCheckInfo, QualityCheckListResult> qualityCheckGateway,      // Acceptance Test (old)
            IMetadataGateway<QualityCheckInfo, R1.QualityCheckInfo> qualityCheckInfoGateway,
            IMetadataGateway<DeviceInfo, Device> deviceGateway,
            IDeviceService deviceService)
        {
            // device migration
            var oldDevice = deviceGateway.TryLoadMetadataFor(deviceInfo);
            if (oldDevice != null)
            {
                // Conversion runs even in a dry run, so conversion errors still surface and are
                // reported per device.
                DefinesCurrent.Device device = Migrate.MigrateObject(oldDevice);

                // In a dry run this returns before the UID check and before the hardware sets are
                // walked. Quality checks of a device that has legacy device metadata are therefore
                // not visited in a dry run.
                if (_readOnlyTestMode) return;

                string newDeviceUid = deviceInfo.DeviceUid;
                // The exception propagates to DoMigrateSync, which logs it and skips the rest of
                // this device, including its hardware sets.
                if (string.IsNullOrEmpty(device.SerialNumber))
                {
                    var msg = string.Format("Empty serialnumber found on device {0}", device.Name);
                    throw new Exception(msg);
                }
                // The UID derived from the migrated device is compared with the UID the device
                // service reports. When they differ, the service's device is renamed from the
                // reported UID to the derived one.
                string oldDeviceUid = Utils.ExtractDeviceUid(device);
                if (newDeviceUid != oldDeviceUid)
                {
                    _logger.Info("ChangeDeviceUid \"{0}\" -> \"{1}\"", newDeviceUid, oldDeviceUid);
                    // A blank derived UID aborts the device before any rename is attempted.
                    if (string.IsNullOrWhiteSpace(oldDeviceUid)) throw new InvalidOperationException("newDeviceUid must not be empty");
                    deviceService.ChangeDeviceUid(newDeviceUid, oldDeviceUid);
                }

                // The legacy entry is deleted only when the store returned true. If the store
                // throws after a successful ChangeDeviceUid, the rename remains in place.
                if (StoreMetadataWrapper(fenterixFacade, device, MetadataEntityType.Device, ServerMigrationStub.GetId(deviceInfo), Device.METADATA_KEY))
                    deviceGateway.DeleteMetadataFor(deviceInfo);
            }

            var hardwareSets = deviceInfo.HardwareSets;
            // The first argument is null for devices that are not deleted, so the message reads
            // "Processing device" or "Processing deleted device". The anonymous object prints as
            // "{ DeviceUid = ..., DeviceType = ... }".
            _logger.Info("Eo2RawDataMigration: Processing {0}device {1} with {2} HardwareSets.", deviceInfo.IsDeleted ? "deleted " : null, new { deviceInfo.DeviceUid, deviceInfo.DeviceType }, hardwareSets == null ? 0L : hardwareSets.LongCount());

            if (hardwareSets != null)
            {
                if (hardwareSets.Any(x => x != null))
                {
                    foreach (var hardwareSet in hardwareSets.Where(x => x != null))
                    {
                        var qualityChecks = hardwareSet.QualityChecks;
                        _logger.Info("Eo2RawDataMigration: Processing HardwareSet \"{0}\" with {1} QualityChecks.", hardwareSet.Name, qualityChecks == null ? 0L : qualityChecks.LongCount());
                        if (qualityChecks == null) continue;
                        foreach (var qualityCheck in qualityChecks.Where(x => x != null))
                        {
                            // A failure in a check or in one of its children stops the remaining
                            // children of that check. Other checks and hardware sets continue.
                            try
                            {
                                ProcessQualityCheckInfo(qualityCheckGateway, qualityCheck, fenterixFacade, qualityCheckInfoGateway);
                                var children = qualityCheck.Children;
                                if (children == null) continue;
                                // Only one level of children is walked; children of children are
                                // not visited.
                                foreach (var qualityCheckChild in children.Where(x => x != null))
                                {
                                    var qualityInfoChild = qualityCheckChild;
                                    ProcessQualityCheckInfo(qualityCheckGateway, qualityInfoChild, fenterixFacade, qualityCheckInfoGateway);
                                }
                            }
                            catch (Exception e)
                            {
                                var msg = string.Format(CultureInfo.InvariantCulture,
                                    "Unable to convert acceptancetest: {0} dryRun={1}",
                                    qualityCheck.Guid, _readOnlyTestMode);
                                _logger.Error(msg, e);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves the scan data entry of one media, and deletes the legacy entry only after a
        /// successful store.
        /// </summary>
        private void ProcessIScanModelScanDataDTO(IScanModel scanModel, ServiceFacade fenterixFacade, IMetadataGateway<IScanModel, ScanDataDTO> scanDataDTOGateway)
        {
            var oldScanDataDTO = scanDataDTOGateway.TryLoadMetadataFor(scanModel);
            if (oldScanDataDTO != null)
            {
                DTOsCurrent.ScanDataDTO scanDataDTO = Migrate.MigrateObject(oldScanDataDTO);
                if (StoreMetadataWrapper(
                    fenterixFacade,
                    scanDataDTO,
                    MetadataEntityType.Media,
                    ServerMigrationStub.GetId(scanModel),
                    ScanDataDTO.METADATA_KEY))
                {
                    scanDataDTOGateway.DeleteMetadataFor(scanModel);
                }
            }
        }

        private void ProcessIScanModelRawImageDTO(IScanModel scanModel, ServiceFacade fenterixFacade, IMetadataGateway<IScanModel, RawImageDTO> rawImageDTOGateway)
        {
            var oldRawImageDTO = rawImageDTOGateway.TryLoadMetadataFor(scanModel);
            if (oldRawImageDTO != null)
            {
                SidexisDTOsCurrent.RawImageDTO rawImageDTO = Migrate.MigrateObject(oldRawImageDTO);
                // Unlike every other entry, raw image data passes true, so existing new-style data
                // is overwritten instead of aborting the media.
                if (StoreMetadataWrapper(
                    fenterixFacade,
                    rawImageDTO,
                    MetadataEntityType.Media,
                    ServerMigrationStub.GetId(scanModel),
                    RawImageDTO.METADATA_KEY,
                    true))
                {
                    rawImageDTOGateway.DeleteMetadataFor(scanModel);
                }
            }
        }

        /// <summary>
        /// Handles three independent entries for one media in a fixed order. An exception in one
        /// entry skips the entries after it, while entries already stored stay deleted from the
        /// legacy gateways.
        /// </summary>
        private void ProcessIRasterImageModel(
            IMetadataGateway<IRasterImageModel, ImageMetaData> imageMetaDataGateway,
            IRasterImageModel rasterImageModel,
            ServiceFacade fenterixFacade,
            IMetadataGateway<IRasterImageModel, SnapshotBasicDTO> snapshotBasicDTOGateway,
            IMetadataGateway<IRasterImageModel, SnapshotEditorDTO> snapshotEditorDTOGateway)
        {
            // ImageMetaData
            var oldImageMetaData = imageMetaDataGateway.TryLoadMetadataFor(rasterImageModel);
            if (oldImageMetaData != null)
            {
                DefinesCurrent.Media.ImageMetaData imageMetaData = Migrate.MigrateObject(oldImageMetaData);
                if (StoreMetadataWrapper(
                    fenterixFacade,
                    imageMetaData,
                    MetadataEntityType.Media,
                    ServerMigrationStub.GetId(rasterImageModel),
                    ImageMetaData.METADATA_KEY))
                    imageMetaDataGateway.DeleteMetadataFor(rasterImageModel);
            }

            // SnapshotBasicDTO
            var oldSnapshotBasicDTO = snapshotBasicDTOGateway.TryLoadMetadataFor(rasterImageModel);
            if (oldSnapshotBasicDTO != null)
            {
                DTOsCurrent.SnapshotBasicDTO snapshotBasicDTO = Migrate.MigrateObject(oldSnapshotBasicDTO);
                if (StoreMetadataWrapper(
                    fenterixFacade,
                    snapshotBasicDTO,
                    MetadataEntityType.Media,
                    ServerMigrationStub.GetId(rasterImageModel),
                    SnapshotBasicDTO.METADATA_KEY))
                {
                    snapshotBasicDTOGateway.DeleteMetadataFor(rasterImageModel);
                }
            }
            // SnapshotEditorDTO
            var oldSnapshotEditorDTO = snapshotEditorDTOGateway.TryLoadMetadataFor(rasterImageModel);
            if (oldSnapshotEditorDTO != null)
            {
                DTOsCurrent.SnapshotEditorDTO snapshotEditorDTO = Migrate.MigrateObject(oldSnapshotEditorDTO);
                if (StoreMetadataWrapper(
                    fenterixFacade,
                    snapshotEditorDTO,
                    MetadataEntityType.Media,
                    ServerMigrationStub.GetId(rasterImageModel),
                    SnapshotEditorDTO.METADATA_KEY))
                {
                    snapshotEditorDTOGateway.DeleteMetadataFor(rasterImageModel);
                }
            }
        }

        /// <summary>
        /// Both legacy objects are loaded before either store, because converting the result also
        /// takes the old order, which may be null. The order is deleted only after its own store,
        /// so the result conversion always sees it.
        /// </summary>
        private void ProcessQualityCheckInfo(
            IMetadataGateway<QualityCheckInfo, QualityCheckListResult> qualityCheckGateway,
            QualityCheckInfo qualityCheckInfo,
            ServiceFacade fenterixFacade,
            IMetadataGateway<QualityCheckInfo, R1.QualityCheckInfo> qualityCheckInfoGateway)
        {
            var oldAcceptanceTestResult = qualityCheckGateway.TryLoadMetadataFor(qualityCheckInfo);
            var oldOrder = qualityCheckInfoGateway.TryLoadMetadataFor(qualityCheckInfo);

            // Migrate QualityCheckListResult
            if (oldAcceptanceTestResult != null)
            {
                var ace = Migrate.MigrateObject(oldAcceptanceTestResult, oldOrder);


                // The anchor here is the quality check GUID itself, not an ID obtained through
                // ServerMigrationStub as for devices and media.
                if (StoreMetadataWrapper(
                    fenterixFacade,
                    ace,
                    MetadataEntityType.QualityCheck,
                    qualityCheckInfo.Guid,
                    QualityCheckListResult.METADATA_KEY))
                {
                    qualityCheckGateway.DeleteMetadataFor(qualityCheckInfo);
                }
            }
            // Migrate QualityCheckInfo
            if (oldOrder != null)
            {
                // This conversion takes the logger as well, unlike the other conversions.
                DefinesCurrent.Order.OrderInfos.QualityCheckInfo order = Migrate.MigrateObject(oldOrder, _logger);
                if (StoreMetadataWrapper(
                    fenterixFacade,
                    order,
                    MetadataEntityType.QualityCheck,
                    qualityCheckInfo.Guid,
                    R1.QualityCheckInfo.METADATA_KEY))
                {
                    qualityCheckInfoGateway.DeleteMetadataFor(qualityCheckInfo);
                }
            }
        }

        /// <summary>
        /// Creates metadata entries in V2 style if NOT in read-only mode.
        /// </summary>
        /// <returns>Always false in read-only mode.</returns>
        private bool StoreMetadataWrapper(ServiceFacade fenterixFacade, object metadata, MetadataEntityType entityType, Guid anchorGuid, string metadataPath,
            bool allowOverrideExistingData = false)
        {
            // Returning false tells every caller to keep the legacy entry, which is how a dry run
            // avoids deletes.
            if (_readOnlyTestMode) return false;
            // Outside read-only mode a null facade throws here, and the exception is caught by the
            // caller's per-item handler.
            if (fenterixFacade == null) throw new ArgumentNullException("fenterixFacade");
            try
            {
                // Entries are looked up and stored under the fixed namespace string "EO2" together
                // with the entry's metadata key.
                var hasMetadata = fenterixFacade.HasMetadata(entityType, anchorGuid, "EO2", metadataPath);
                if (hasMetadata)
                {
                    // Existing data is logged as an error even when overwriting is allowed, and is
                    // then overwritten by the store below.
                    _logger.Error("StoreMetadataWrapper unexpected HasMetadata anchorGuid={0} allowOverrideExistingData={1}", anchorGuid, allowOverrideExistingData);
                    if (!allowOverrideExistingData)
                    {
                        throw new InvalidOperationException("StoreMetadataWrapper: Would override. Aborted.");
                    }
                }

                SerializationExtensions.StoreMetadata(fenterixFacade, metadata, entityType, anchorGuid, "EO2", metadataPath);
                // The check makes the counter saturate at ulong.MaxValue instead of wrapping to
                // zero.
                if (_storeCount < ulong.MaxValue) _storeCount++;
                return true;
            }
            catch (WebException ex)
            {
                _logger.Warn("Eo2RawDataMigration StoreMetadata failed.", ex);
                throw;
            }
        }
    }
}
