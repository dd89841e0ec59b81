/*
 * Pairs a set of containers with a typed summary tree root. Each IMediaSummaryContainer reaches
 * one of these through ContainerContext, which gives it access to the other containers and to the
 * tree.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    public interface IContainerContext
    {
        IEnumerable<IMediaSummaryContainer> Container { get; }

        IRootTreeNode<TypedMediaSummary> ContextRoot { get; }
    }
}
