using VelnoLin.Data.Dto;
using VelnoLin.Data.Management.Contracts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace VelnoLin.Data.Management.DSHub
{
    /// <summary>
    /// This is an empty hub repository. Every query returns an empty or null result, so callers
    /// must accept a missing hub instead of expecting data.
    /// </summary>
    public class NoDSHubDataRepository : IDSHubDataRepository
    {
        public void Connect()
        {

        }

        public List<MediaBaseDto> GetPatientCases(int patientKey, int nPageIndex, int nPageSize, bool includeDeleted = false)
        {
            return new List<MediaBaseDto>();
        }

        public Stream LoadPreviewImage(List<Guid> assetIds)
        {
            // Callers must handle a null stream, because no preview is available without a hub.
            return null;
        }

        /// <summary>
        /// Returns the given sidexis patient guid unchanged
        /// </summary>
        /// <param name="sidexisPatientGuid">sidexis patient guid</param>
        /// <returns>the given guid</returns>
        public Guid LoadPatientGuid(Guid sidexisPatientGuid)
        {
            // With no hub to look up an ID, the incoming guid is used as the patient guid.
            return sidexisPatientGuid;
        }

        /// <summary>
        /// Returns the given sidexis dentist guid unchanged
        /// </summary>
        /// <param name="sidexisDentistGuid">sidexis dentist guid</param>
        /// <returns>the given guid</returns>
        public Guid? LoadDentistGuid(Guid sidexisDentistGuid)
        {
            return sidexisDentistGuid;
        }

        public string LoadDefaultPatientAdapterLogicalName()
        {
            // An empty string here means that no adapter is configured.
            return string.Empty;
        }

        public string LoadActivePatientAdapterLogicalName()
        {
            return string.Empty;
        }

        public MediaBaseDto TryGetCase(Guid caseId)
        {
            return null;
        }

        public string GetHubIPAddress()
        {
            return IPAddress.None.ToString();
        }
    }
}
