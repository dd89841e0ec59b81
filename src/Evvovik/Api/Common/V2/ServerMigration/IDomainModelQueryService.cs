using System;
using System.Collections.Generic;

namespace Evvovik.Api.Common.V2.ServerMigration
{
    public interface IDomainModelQueryService
    {
        IEnumerable<Guid> GetAllPatientGuids();

        /// <summary>
        /// Returns the media ids belonging to one patient.
        /// </summary>
        IEnumerable<Guid> GetAllMediaGuids(Guid patientGuid);
    }
}
