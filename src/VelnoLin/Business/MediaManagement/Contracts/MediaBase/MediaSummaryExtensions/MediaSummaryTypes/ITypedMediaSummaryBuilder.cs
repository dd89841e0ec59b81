/*
 * Converts a sequence of generic media summaries into typed summaries; the lazyMetadata flag is
 * true when the caller leaves it out.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes
{
    public interface ITypedMediaSummaryBuilder
    {
        IEnumerable<TypedMediaSummary> ToTypedMediaSummaries(IEnumerable<IMediaSummary> mediaSummaries, bool lazyMetadata = true);
    }
}
