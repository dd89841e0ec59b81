/*
 * Splits media summaries into those whose parent and root references resolve within the collection
 * and those that do not, returning both groups in a FilterResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.Hierarchical
{
    internal static class ConsistencyExtensions
    {
        /// <summary>
        ///     Removes every instance of media summary that references media summaries which do not exist in the collection
        /// </summary>
        internal static FilterResult FilterBrokenSummaries(
            this IReadOnlyCollection<IMediaSummary> mediaSummaries)
        {
            // A summary fails when it has a ParentGuid matching no Guid in the collection, or a
            // RootGuid matching no Guid; the distinct root Guids of failing summaries are
            // collected.
            var brokenRootGuids = mediaSummaries.Where(mediaSummary => (mediaSummary.ParentGuid.HasValue && mediaSummaries.All(other => other.Guid != mediaSummary.ParentGuid)) || mediaSummaries.All(other => other.Guid != mediaSummary.RootGuid)).Select(mediaSummary => mediaSummary.RootGuid).Distinct().ToList();

            // Whole trees are dropped: if grandchild B names missing parent X under root R, then
            // R, child A and B all become broken.
            var brokenSummaries = mediaSummaries.Where(mediaSummary => brokenRootGuids.Any(brokenRootGuid => mediaSummary.RootGuid == brokenRootGuid)).ToList();
            // Except returns distinct elements, so duplicate entries appear once among consistent
            // summaries.
            return new FilterResult(mediaSummaries.Except(brokenSummaries).ToList(), brokenSummaries);
        }
    }

    internal class FilterResult
    {
        private readonly IReadOnlyCollection<IMediaSummary> _consistentSummaries;
        private readonly IReadOnlyCollection<IMediaSummary> _brokenSummaries;

        public FilterResult(IReadOnlyCollection<IMediaSummary> consistentSummaries, IReadOnlyCollection<IMediaSummary> brokenSummaries)
        {
            _consistentSummaries = consistentSummaries;
            _brokenSummaries = brokenSummaries;
        }

        public IReadOnlyCollection<IMediaSummary> ConsistentSummaries => _consistentSummaries;
        public IReadOnlyCollection<IMediaSummary> BrokenSummaries => _brokenSummaries;
    }
}
