/*
 * Declares data reads for patients and their cases, including paged case lists, preview image
 * streams, Guid lookups, adapter names and a hub address.
 */
using System;
using System.Collections.Generic;
using System.IO;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.Contracts
{
    public interface IDSHubDataRepository
    {
        /// <summary>
        /// Paging uses an index and a size; includeDeleted is false when omitted.
        /// </summary>
        List<MediaBaseDto> GetPatientCases(int patientKey, int nPageIndex, int nPageSize, bool includeDeleted = false);
        void Connect();
        Stream LoadPreviewImage(List<Guid> assetIds);
        MediaBaseDto TryGetCase(Guid caseId);
        Guid LoadPatientGuid(Guid sidexisPatientGuid);
        /// <summary>
        /// Returns a nullable Guid, unlike the patient lookup, so a missing dentist can come back
        /// as null.
        /// </summary>
        Guid? LoadDentistGuid(Guid sidexisDentistGuid);
        string LoadDefaultPatientAdapterLogicalName();
        string LoadActivePatientAdapterLogicalName();
        string GetHubIPAddress();
    }
}
