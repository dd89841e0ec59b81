/*
 * Erases the stored corrected raw images of old 3D scans for every patient. Erase first picks the
 * retention parameters and then goes through all patient GUIDs. For each patient it selects media
 * that meet four conditions: the descriptor name matches, the age reaches the retention period,
 * the legacy metadata loads, and the CorrectedImages component holds blobs of the expected type.
 * For each selected medium it empties the blob list, tags the component with a deletion timestamp,
 * stores the scan metadata back and counts the deletion. Erase must set _parameters before any age
 * check runs.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using Evvovik.Api.RawDataEraser.V2;
using Evvovik.MediaStorage;
using Evvovik.MediaStorage.ExternalLegacyMetadata;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.SidexisXGIntegration.RawDataEraser
{
    public class RawDataEraser : IRawDataEraser
    {
        private readonly IPatientManagerFacade _patientManager;
        private readonly IMediaSummaryGatewayFacade _mediaSummaryGateway;
        private readonly ILoggerFacade _logger;
        private readonly INamespaceFacade _legacyMetadataNamespace;
        /// <summary>
        /// Running count of erased media. It is only ever incremented, so calling Erase again on
        /// the same instance logs a cumulative total.
        /// </summary>
        private long _numberOfDeletedDatasets;
        /// <summary>
        /// Set by Erase from EnsureValidParameters. CheckMediaSummaryForAge reads it, so it stays
        /// null until Erase has assigned it.
        /// </summary>
        private CategoryEraseParameters _parameters;

        public RawDataEraser(IPatientManagerFacade patientManager, IMediaSummaryGatewayFacade mediaSummaryGateway, INamespaceLocatorFacade namespaceLocator, ILoggerFacade logger)
        {
            _patientManager = patientManager;
            _mediaSummaryGateway = mediaSummaryGateway;
            _logger = logger;
            // The legacy metadata namespace is resolved once here. Every load and store of scan
            // metadata goes through it.
            _legacyMetadataNamespace = namespaceLocator.GetNamespaceFor("ExternalLegacyMetadata");
        }

        public EraserDescription GetDescription()
        {
            return EraserDescriptionHelpers.GetEraserPluginDescription();
        }

        public void Erase(IList<CategoryEraseParameters> parameters)
        {
            try
            {
                _logger.Info("[Erase] Starting erase task.");

                // Only the first entry of the list is used. Its category GUID is not compared with
                // EraserGuids.EraserCategory.
                _parameters = EnsureValidParameters(parameters);

                var patients = _patientManager.GetPatientGuids().ToList();
                foreach (var patient in patients)
                {
                    EraseCorrectedRawImagesFromPatient(patient);
                }
            }
            catch (Exception ex)
            {
                // Any exception stops the remaining patients from being processed. Media stored
                // before the failure stay erased and are included in the count logged in finally.
                _logger.Error("[Erase] An exception was caught!", ex);
            }
            finally
            {
                _logger.Info($"[Erase] Stopping erase task. '{_numberOfDeletedDatasets}' datasets were deleted.");
            }
        }
        
        private void EraseCorrectedRawImagesFromPatient(Guid patient)
        {
            // All matching datasets for the patient are collected into a list before any of them
            // is erased.
            var erasureDatasetsOfInterest = GetErasureDatasetsOfInterest(patient);
            foreach (var dataset in erasureDatasetsOfInterest)
            {
                EraseBlobsFromMetadata(dataset);
            }
        }

        private void EraseBlobsFromMetadata(ErasureDataset dataset)
        {
            // The always-true predicate empties the blob list in place. The component itself stays
            // in the scan.
            dataset.LegacyMetadataComponent.Blobs.RemoveAll(blob => true);
            // The marker is added before storing, so it is persisted together with the emptied
            // blob list.
            AddErasureTimestamp(dataset.LegacyMetadataComponent);

            // Storing the whole scan under the medium GUID persists both changes, because the
            // modified component is an object inside that scan.
            _legacyMetadataNamespace.StoreMetadataFor<IScanModel, LegacyMetadataScan>(dataset.MediaSummary.Guid, dataset.LegacyMetadataScan);

            _logger.Info($"[EraseBlobsFromMetadata] *** Corrected raw images from medium '{dataset.MediaSummary.Guid}', patient '{dataset.PatientGuid}' were deleted. ***");
            // The count grows only after the store call returns without throwing.
            _numberOfDeletedDatasets++;
        }

        private IEnumerable<ErasureDataset> GetErasureDatasetsOfInterest(Guid patient)
        {
            var mediaSummaries = _mediaSummaryGateway.GetMediaSummariesByPatientGuid(patient);
            var erasureTimes = new List<ErasureDataset>();

            foreach (var mediaSummary in mediaSummaries)
            {
                LegacyMetadataScan legacyMetadataScan;
                LegacyMetadataComponent legacyMetadataComponent;
                // The checks short-circuit in order. The name and age tests use only the summary,
                // so metadata is loaded only for media that pass them. The component search runs
                // only once a scan has loaded.
                if (
                    CheckMediaSummaryForLogicalName(mediaSummary)
                    && CheckMediaSummaryForAge(mediaSummary)
                    && CheckMediaSummaryForLegacyMetadataScan(mediaSummary, out legacyMetadataScan)
                    && CheckLegacyMetadataScanForCorrectedImages(legacyMetadataScan, out legacyMetadataComponent)
                    )
                {
                    erasureTimes.Add(new ErasureDataset(patient, mediaSummary, legacyMetadataScan, legacyMetadataComponent));
                }
            }

            return erasureTimes;
        }

        private static bool CheckMediaSummaryForLogicalName(IMediaSummaryFacade mediaSummary)
        {
            // The comparison is ordinal and case-sensitive, so only these two exact logical names
            // qualify.
            return mediaSummary.DescriptorLogicalName == "XRay3D.Scan"
                || mediaSummary.DescriptorLogicalName == "Scan";
        }
        
        private bool CheckMediaSummaryForLegacyMetadataScan(IMediaSummaryFacade mediaSummary, out LegacyMetadataScan legacyMetadataScan)
        {
            // A null result from the load makes the medium ineligible.
            legacyMetadataScan = _legacyMetadataNamespace.TryLoadMetadataFor<IScanModel, LegacyMetadataScan>(mediaSummary.Guid);
            return legacyMetadataScan != null;
        }

        private bool CheckMediaSummaryForAge(IMediaSummaryFacade mediaSummary)
        {
            // Despite its name, cutoff is the medium's age. With 180 days, a medium created 179
            // days 23 hours ago is kept, while one created exactly 180 days ago qualifies because
            // the test is >=.
            var retentionPeriod = new TimeSpan(_parameters.EffectiveRetentionPeriodInDays, 0, 0, 0);
            var cutoff = DateTime.Now - mediaSummary.CreationTimeStamp;

            return cutoff >= retentionPeriod;
        }

        private bool CheckLegacyMetadataScanForCorrectedImages(LegacyMetadataScan metadataScan, out LegacyMetadataComponent componentCorrectedImages)
        {
            // The component is looked for first at the scan's top level, then inside a composite
            // named Scan. In each list the first match by name wins.
            componentCorrectedImages = metadataScan.Cn.FirstOrDefault(cn => cn.Name == "CorrectedImages");

            if (componentCorrectedImages == null)
            {
                var compositeScan = metadataScan.Cs.FirstOrDefault(cs => cs.Name == "Scan");
                if (compositeScan == null)
                {
                    return false;
                }

                componentCorrectedImages = compositeScan.Cn.FirstOrDefault(cn => cn.Name == "CorrectedImages");
                if (componentCorrectedImages == null)
                {
                    return false;
                }
            }

            // A component without blobs is skipped. Media already erased on an earlier run, whose
            // blob lists are now empty, are therefore not selected again.
            if (!componentCorrectedImages.Blobs.Any())
            {
                componentCorrectedImages = null;
                return false;
            }

            // The component must also carry an NGTypeID property with exactly this value. On each
            // rejection after a component was found, the out value is reset to null.
            if (componentCorrectedImages.Props.FirstOrDefault(property => property.Key == "NGTypeID" && property.Value == "{C45CDEF0-48FE-4516-89A7-000000000011}") == null)
            {
                componentCorrectedImages = null;
                return false;
            }

            return true;
        }

        private void AddErasureTimestamp(LegacyMetadataComponent componentCorrectedImages)
        {
            // The deletion time is nested as a child of an NGState property whose value is empty.
            // DateTime.Now.ToString formats the time in the current culture.
            var stateProperty = new LegacyMetadataProperty("NGState", string.Empty);
            var timeStampProperty = new LegacyMetadataProperty("NGDeleted", DateTime.Now.ToString());
            stateProperty.PropProps.Add(timeStampProperty);
            componentCorrectedImages.Props.Add(stateProperty);
        }

        /// <summary>
        /// For an empty list this creates parameters for the eraser category with 180 days. A null
        /// list makes FirstOrDefault throw ArgumentNullException, which Erase catches and logs.
        /// </summary>
        private static CategoryEraseParameters EnsureValidParameters(IList<CategoryEraseParameters> parameters)
        {
            var categoryParameter = parameters.FirstOrDefault();
            if (categoryParameter == null)
            {
                categoryParameter = new CategoryEraseParameters();

                categoryParameter.Guid = EraserGuids.EraserCategory;
                categoryParameter.EffectiveRetentionPeriodInDays = 180;
            }

            return categoryParameter;
        }
    }
}
