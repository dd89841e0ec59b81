/*
 * Wraps a collection of media summaries and exposes only those that the hierarchical consistency
 * filter accepts.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.Hierarchical;

namespace VelnoLin.Business.MediaManagement.MediaBase;

internal class MediaSummarySet : IMediaSummarySet
{
    public MediaSummarySet(IReadOnlyCollection<IMediaSummary> summaries)
    {
        // Only ConsistentSummaries from the filter result is kept, so any summary the filter
        // rejects is silently dropped from the set.
        Summaries = MediaSummaryExtensions.Hierarchical.ConsistencyExtensions.FilterBrokenSummaries(summaries).ConsistentSummaries;
    }
    public IReadOnlyCollection<IMediaSummary> Summaries { get; }
}
