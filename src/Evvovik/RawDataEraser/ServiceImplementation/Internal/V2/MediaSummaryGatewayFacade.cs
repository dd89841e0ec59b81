/*
 * Exposes the platform media summary gateway through the API's IMediaSummaryGatewayFacade. For a
 * patient Guid it fetches the summary set and converts each summary into a MediaSummaryFacade.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using Evvovik.Api.RawDataEraser.V2;

namespace Evvovik.RawDataEraser.ServiceImplementation.Internal.V2
{
  class MediaSummaryGatewayFacade : IMediaSummaryGatewayFacade
  {
    private readonly IMediaSummaryGateway _mediaSummaryGateway;

    public MediaSummaryGatewayFacade(IMediaSummaryGateway mediaSummaryGateway)
    {
      _mediaSummaryGateway = mediaSummaryGateway;
    }

    public IList<IMediaSummaryFacade> GetMediaSummariesByPatientGuid(Guid patient)
    {
      // The set is fetched once and fully converted by ToList, so callers get a detached list
      // rather than a lazy query over the gateway.
      return _mediaSummaryGateway.GetSummarySetByPatientGuid(patient).Summaries.Select(ToFacade).ToList();
    }

    private static IMediaSummaryFacade ToFacade(IMediaSummary summary)
    {
      // The media descriptor is reduced to its LogicalName; no other descriptor data reaches the
      // facade.
      return new MediaSummaryFacade(summary.Id, summary.Guid, summary.ParentGuid, summary.Name, summary.CreationTimeStamp, summary.MediaDescriptor.LogicalName);
    }
  }
}
