/*
 * Extends the summary tree builder with one more step that turns a typed summary tree root into
 * containers, so BuildTypedTree output can feed BuildContainer.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer
{
    /// <summary>
    /// BuildContainer takes a single typed root, so roots from BuildTypedTree are passed one at a
    /// time, and each call can return several containers.
    /// </summary>
    public interface IMediaSummaryContainerBuilder : IMediaSummaryTreeBuilder
    {
        /// <summary>
        /// Builds a media summary container.
        /// </summary>
        IEnumerable<IMediaSummaryContainer> BuildContainer(IRootTreeNode<TypedMediaSummary> rootTreeNode);
    }
}
