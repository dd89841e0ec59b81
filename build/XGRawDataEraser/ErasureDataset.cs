/*
 * Bundles what is needed to erase one medium: the patient, its media summary, the loaded legacy
 * metadata scan, and the CorrectedImages component found inside that scan. The component belongs
 * to the scan's object graph, so clearing it and then storing the scan persists the change.
 */
using Evvovik.Api.RawDataEraser.V2;
using Evvovik.MediaStorage.ExternalLegacyMetadata;
using System;

namespace Evvovik.SidexisXGIntegration.RawDataEraser
{
    internal class ErasureDataset
    {
        public ErasureDataset(Guid patientGuid, IMediaSummaryFacade mediaSummary, LegacyMetadataScan metadataScan, LegacyMetadataComponent metadataComponent)
        {
            PatientGuid = patientGuid;
            MediaSummary = mediaSummary;
            LegacyMetadataScan = metadataScan;
            LegacyMetadataComponent = metadataComponent;
        }

        public Guid PatientGuid { get; private set; }
        public IMediaSummaryFacade MediaSummary { get; private set; }
        public LegacyMetadataScan LegacyMetadataScan { get; private set; }
        public LegacyMetadataComponent LegacyMetadataComponent { get; private set; }
    }
}
