/*
 * Turns trees of plain media summaries into trees of the same shape that hold typed summaries.
 * Each BuildTypedTree overload either builds the plain tree with BuildTree or takes one already
 * built. ToTypedTreeNode then walks it recursively, converting each summary through the injected
 * builder and attaching the converted children to the new node.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;

namespace VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.Hierarchical
{
    public class MediaSummaryTypedTreeBuilderContext
    {
        private readonly ITypedMediaSummaryBuilder _typedMediaSummaryBuilder;

        public MediaSummaryTypedTreeBuilderContext(ITypedMediaSummaryBuilder typedMediaSummaryBuilder)
        {
            _typedMediaSummaryBuilder = typedMediaSummaryBuilder;
        }

        public IEnumerable<IRootTreeNode<TypedMediaSummary>> BuildTypedTree(
            IMediaSummarySet mediaSummaries)
        {
            return BuildTypedTree(mediaSummaries.BuildTree());
        }

        public IEnumerable<IRootTreeNode<TypedMediaSummary>> BuildTypedTree(
            IReadOnlyCollection<IMediaSummary> mediaSummaries)
        {
            return BuildTypedTree(mediaSummaries.BuildTree());
        }

        public IEnumerable<IRootTreeNode<TypedMediaSummary>> BuildTypedTree(
            IEnumerable<IRootTreeNode<IMediaSummary>> mediaSummaryTrees)
        {
            // The cast throws for any top node that the factory did not create as a root.
            return mediaSummaryTrees
                .Select(rootTreeNode => ToTypedTreeNode(rootTreeNode))
                .Cast<IRootTreeNode<TypedMediaSummary>>()
                .ToList();
        }

        private ITreeNode<TypedMediaSummary> ToTypedTreeNode(
            ITreeNode<IMediaSummary> treeNode,
            ITreeNode<TypedMediaSummary>? parent = null)
        {
            // The summary is converted alone as a one-item sequence and the single result is
            // taken; First throws if the builder returns nothing.
            var typedMediaSummary = _typedMediaSummaryBuilder
                .ToTypedMediaSummaries(treeNode.MediaSummary.AsEnumerable(), true)
                .First();

            var typedTreeNode =
                TreeNodeFactory.CreateNode(parent, typedMediaSummary);

            // typedTreeNode is passed as the parent, so the children link to the new typed node
            // and not to the old one.
            typedTreeNode.SetChildren(
                treeNode.Children.Select(node => ToTypedTreeNode(node, typedTreeNode))
                    .ToList());
            return typedTreeNode;
        }
    }
}
