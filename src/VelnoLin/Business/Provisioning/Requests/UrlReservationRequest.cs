/*
 * Request that carries one or more URL reservation entries, passed as a params array and exposed
 * as an IList through IUrlReservation; its log text comes from the IUrlReservation formatter.
 */
using System.Collections.Generic;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;

namespace VelnoLin.Business.Provisioning.Requests
{
    public class UrlReservationRequest : IActionRequest, IUrlReservation
    {
        private readonly IList<UrlReservationInfo> urlReservationInfos;

        public UrlReservationRequest(params UrlReservationInfo[] urlReservationInfos)
        {
            // The params array itself is stored as the list, so its size is fixed: Add or Remove
            // through UrlReservationInfos throws NotSupportedException, while replacing an element
            // works. A call with no arguments gives an empty array, not null.
            this.urlReservationInfos = urlReservationInfos;
        }

        public IList<UrlReservationInfo> UrlReservationInfos { get { return urlReservationInfos; } }

        public string ToLogMessageInternal()
        {
            return LogMessageExtensions.ToLogMessageInternal((IUrlReservation)this);
        }
    }
}
