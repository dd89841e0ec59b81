/*
 * Groups a flat collection of media summaries into parent–child trees and returns one node for
 * each summary without a parent. Both public BuildTree overloads feed BuildTreeInternal, which
 * keeps only the summaries that FilterBrokenSummaries reports as consistent and maps each parent
 * to its direct children. CreateNode and CreateChildNodes then recurse through that map. Each node
 * is created before its children, so every child can receive its parent node.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;

namespace VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.Hierarchical
{
    public static class MediaSummaryTreeExtensions
    {
        public static IEnumerable<IRootTreeNode<IMediaSummary>> BuildTree(
            this IMediaSummarySet mediaSummaries)
        {
            return BuildTreeInternal(mediaSummaries.Summaries);
        }

        public static IEnumerable<IRootTreeNode<IMediaSummary>> BuildTree(
            this IReadOnlyCollection<IMediaSummary> mediaSummaries)
        {
            return BuildTreeInternal(mediaSummaries);
        }

        internal static IEnumerable<IRootTreeNode<IMediaSummary>> BuildTreeInternal(
            IReadOnlyCollection<IMediaSummary> mediaSummaries)
        {
            // Keyed by parent summary; a summary with no children gets no entry.
            var children = new Dictionary<IMediaSummary, List<IMediaSummary>>();

            var filterResults = mediaSummaries.FilterBrokenSummaries();
            filterResults.BrokenSummaries.Any();

            var rootMediaSummaries = new List<IMediaSummary>();
            // Distinct stops a summary listed twice from being added twice, either under its
            // parent or as a root.
            foreach (var mediaSummary in filterResults.ConsistentSummaries.Distinct())
            {
                if (mediaSummary.ParentGuid != null)
                {
                    // First throws if no consistent summary carries this ParentGuid.
                    var parentMediaSummary = filterResults.ConsistentSummaries
                        .First(summary => summary.Guid == mediaSummary.ParentGuid);
                    if (children.ContainsKey(parentMediaSummary))
                    {
                        children[parentMediaSummary].Add(mediaSummary);
                    }
                    else
                    {
                        children[parentMediaSummary] = new List<IMediaSummary> { mediaSummary };
                    }
                }
                else
                {
                    rootMediaSummaries.Add(mediaSummary);
                }
            }

            // Example: A has no parent, B points to A and C points to B, so the map holds A→[B]
            // and B→[C]; one root A is returned, with B below it and C below B.
            return rootMediaSummaries
                .Select(mediaSummary => CreateNode(children, null, mediaSummary))
                .Select(node => (IRootTreeNode<IMediaSummary>)node)
                .ToList();
        }

        /// <summary>
        /// Builds new <see cref="ITreeNode{T}"/>, which have the same structure as <paramref name="mediaSummary"/> has in <paramref name="children"/>.
        /// </summary>
        private static ITreeNode<IMediaSummary> CreateNode(
            IReadOnlyDictionary<IMediaSummary, List<IMediaSummary>> children,
            ITreeNode<IMediaSummary>? parent, object mediaSummary)
        {
            var node =
                TreeNodeFactory.CreateNode(parent, (IMediaSummary)mediaSummary);

            // The node is created first so it can be passed as the parent of its own children.
            node.SetChildren(CreateChildNodes(children, node));
            return node;
        }


        /// <summary>
        /// Builds new <see cref="ITreeNode{T}"/>, which have the same structure as <paramref name="parent"/> has in <paramref name="children"/>.
        /// </summary>
        private static IEnumerable<ITreeNode<IMediaSummary>> CreateChildNodes(
            IReadOnlyDictionary<IMediaSummary, List<IMediaSummary>> children, ITreeNode<IMediaSummary> parent)
        {
            if (!children.ContainsKey(parent.MediaSummary))
            {
                // Leaf summaries end the recursion here.
                return Enumerable.Empty<ITreeNode<IMediaSummary>>();
            }

            // ToList builds the whole subtree now rather than on each enumeration.
            return children[parent.MediaSummary]
                .Select(mediaSummary => CreateNode(children, parent, mediaSummary))
                .ToList();
        }
    }
}
