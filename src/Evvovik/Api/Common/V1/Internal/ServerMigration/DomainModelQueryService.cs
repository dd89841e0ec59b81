/*
 * Lists the Guids of all patients, and the Guids of all media of one patient, reading them from
 * the patient manager and the media summary gateway.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools;
using Evvovik.Api.Common.V1.ServerMigration;

namespace Evvovik.Api.Common.V1.Internal.ServerMigration
{
    internal class DomainModelQueryService : IDomainModelQueryService
    {
        private readonly IPatientManager _patientManager;
        private readonly IMediaSummaryGateway _mediaSummaryGateway;

        public DomainModelQueryService(IPatientManager patientManager, IMediaSummaryGateway mediaSummaryGateway)
        {
            _patientManager = patientManager;
            _mediaSummaryGateway = mediaSummaryGateway;
        }

        public IEnumerable<Guid> GetAllPatientGuids()
        {
            // Passes false to GetAllPatients and casts each patient to IIdentifyable to read its
            // Guid. ToList runs the query at once, so enumerating the result again does not query
            // again.
            return _patientManager.GetAllPatients(false).Select(it => ((IIdentifyable)it).Guid).ToList();
        }

        public IEnumerable<Guid> GetAllMediaGuids(Guid patientGuid)
        {
            // Reads the Guid of each summary in the patient's summary set and materialises the
            // list in the same way.
            return _mediaSummaryGateway.GetSummarySetByPatientGuid(patientGuid).Summaries.Select(it => it.Guid).ToList();
        }
    }
}
