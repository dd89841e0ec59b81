using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical
{
    /// <summary>
    /// Builds a hierarchical representation of generic media summaries and typed media summaries.
    /// </summary>
    public interface IMediaSummaryTreeBuilder
    {
        /// <summary>
        /// Builds a hierarchical representation of generic media summaries.
        /// </summary>
        IEnumerable<IRootTreeNode<IMediaSummary>> BuildTree(IMediaSummarySet mediaSummaries);

        /// <summary>
        /// Builds a hierarchical representation of typed media summaries.
        /// </summary>
        IEnumerable<IRootTreeNode<MediaSummaryTypes.Types.TypedMediaSummary>> BuildTypedTree(IMediaSummarySet mediaSummaries);

        /// <summary>
        /// Builds a hierarchical representation of typed media summaries.
        /// </summary>
        IEnumerable<IRootTreeNode<MediaSummaryTypes.Types.TypedMediaSummary>> BuildTypedTree(IReadOnlyCollection<IMediaSummary> mediaSummaries);

        /// <summary>
        /// Builds a hierarchical representation of typed media summaries.
        /// </summary>
        IEnumerable<IRootTreeNode<MediaSummaryTypes.Types.TypedMediaSummary>> BuildTypedTree(IEnumerable<IRootTreeNode<IMediaSummary>> mediaSummaryTrees);
    }
}
