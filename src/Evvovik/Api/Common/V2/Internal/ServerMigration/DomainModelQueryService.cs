/*
 * Answers identifier queries for server migration. It lists the Guids of all patients from the
 * patient manager, and the Guids of a patient's media from that patient's summary set. Both
 * results are materialised into lists at call time rather than returned as lazy queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using Evvovik.Api.Common.V2.ServerMigration;

namespace Evvovik.Api.Common.V2.Internal.ServerMigration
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
            // The false argument is passed to GetAllPatients unchanged. ToList runs the query
            // immediately, so later enumeration of the result does not call the manager again.
            return _patientManager.GetAllPatients(false).Select(it => it.Guid).ToList();
        }

        public IEnumerable<Guid> GetAllMediaGuids(Guid patientGuid)
        {
            // Media are looked up by patient Guid through the summary gateway, and only each
            // summary's Guid is kept.
            return _mediaSummaryGateway.GetSummarySetByPatientGuid(patientGuid).Summaries.Select(it => it.Guid).ToList();
        }
    }
}
