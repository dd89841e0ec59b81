/*
 * Walks trees of media summaries: Flatten lists a tree depth-first with each node before its
 * children, and the other helpers build on that list to test membership by guid, strip nodes down
 * to their payloads, or pick the nodes whose payload has a given type, pairing the cast payload
 * with its node.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical
{
    public static class HierarchicalExtensions
    {
        public static bool IsDescendantOrSelf(this ITreeNode<IMediaSummary> tree, IMediaSummary summary)
        {
            // The root counts too, and matching is by Guid only, so a different summary object
            // with the same guid is found.
            return tree.Flatten().Any(treeNode => treeNode.MediaSummary.Guid == summary.Guid);
        }

        public static IEnumerable<ITreeNode<T>> Flatten<T>(this ITreeNode<T> tree)
        {
            var result = new List<ITreeNode<T>>();
            AddChildren(tree, result);
            return result;
        }

        public static IEnumerable<T> Unbox<T>(this IEnumerable<ITreeNode<T>> tree)
        {
            return tree.Select(treeNode => treeNode.MediaSummary);
        }

        public static IEnumerable<(TResult, ITreeNode<TIn>)> Find<TIn, TResult>(this ITreeNode<TIn> tree) where TResult : class
        {
            // Nodes whose payload is null or of another type are skipped, as the is test fails for
            // them.
            return tree.Flatten().Where(treeNode => treeNode.MediaSummary is TResult)
                .Select(treeNode => (treeNode.MediaSummary as TResult, treeNode));
        }

        public static IEnumerable<(TResult, ITreeNode<TIn>)> Find<TIn, TResult>(this IEnumerable<ITreeNode<TIn>> tree) where TResult : class
        {
            // Results come root by root, each in the pre-order produced by Flatten.
            return tree.SelectMany(treeNode => treeNode.Find<TIn, TResult>());
        }

        /// <summary>
        /// The typed summaries of one kind in a tree of typed summaries, as the container builders look for them.
        /// </summary>
        public static IEnumerable<(TResult, ITreeNode<MediaSummaryTypes.Types.TypedMediaSummary>)> Find<TResult>(this ITreeNode<MediaSummaryTypes.Types.TypedMediaSummary> tree) where TResult : class
        {
            return tree.Find<MediaSummaryTypes.Types.TypedMediaSummary, TResult>();
        }

        public static IEnumerable<(TResult, ITreeNode<MediaSummaryTypes.Types.TypedMediaSummary>)> Find<TResult>(this IEnumerable<ITreeNode<MediaSummaryTypes.Types.TypedMediaSummary>> tree) where TResult : class
        {
            return tree.Find<MediaSummaryTypes.Types.TypedMediaSummary, TResult>();
        }

        /// <summary>
        /// Pre-order: root A with children B (holding C) and D yields A, B, C, D; recursion depth
        /// grows with tree depth.
        /// </summary>
        private static void AddChildren<T>(ITreeNode<T> tree, ICollection<ITreeNode<T>> result)
        {
            result.Add(tree);

            if (!tree.Children.Any())
            {
                return;
            }

            foreach (ITreeNode<T> child in tree.Children)
            {
                AddChildren(child, result);
            }
        }
    }
}
