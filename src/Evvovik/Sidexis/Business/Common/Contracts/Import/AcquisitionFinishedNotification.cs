using System;
using System.Collections.Generic;

namespace Evvovik.Sidexis.Business.Common.Contracts.Import
{
    /// <summary>
    /// Adds the billing-relevant subset to an import result.
    /// </summary>
    public class AcquisitionFinishedNotification : ImportFinishedNotification
    {
        public AcquisitionFinishedNotification(IEnumerable<Guid> mediaInfos, IEnumerable<Guid> billingRelevantMediaInfos, Guid clientGuid, string requestingStation, bool wasBackgroundImport, Guid? patientGuid = null)
            : base(mediaInfos, clientGuid, requestingStation, wasBackgroundImport, patientGuid)
        {
            // Kept as passed, unlike MediaInfos which the base class copies; a lazy sequence is
            // re-evaluated on each read.
            BillingRelevantMediaInfos = billingRelevantMediaInfos;
        }

        /// <summary>
        /// Gets the list of mediaInfo guids that are relevant for billing.
        /// </summary>
        /// <value>
        /// The billing relevant media infos.
        /// </value>
        public IEnumerable<Guid> BillingRelevantMediaInfos { get; private set; }
    }
}
