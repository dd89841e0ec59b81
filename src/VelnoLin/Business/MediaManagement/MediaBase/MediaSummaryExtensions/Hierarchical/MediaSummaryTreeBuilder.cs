/*
 * Builds hierarchies of media summaries: the untyped tree comes straight from the summary set,
 * while each typed overload obtains a new MediaSummaryTypedTreeBuilderContext from the injected
 * factory and hands it the input, whether a flat collection, a summary set or already built
 * untyped trees. No state is kept between calls apart from the factory.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;

namespace VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.Hierarchical
{
    public class MediaSummaryTreeBuilder : IMediaSummaryTreeBuilder
    {
        /// <summary>
        /// Invoked once per typed build, so each call works on its own context.
        /// </summary>
        private readonly Func<MediaSummaryTypedTreeBuilderContext> _typedContextFactory;

        public MediaSummaryTreeBuilder(Func<MediaSummaryTypedTreeBuilderContext> typedContextFactory)
        {
            _typedContextFactory = typedContextFactory;
        }

        /// <inheritdoc />
        public IEnumerable<IRootTreeNode<IMediaSummary>> BuildTree(IMediaSummarySet mediaSummaries)
        {
            // Delegates to the set's own BuildTree; no factory context is involved.
            return mediaSummaries.BuildTree();
        }

        /// <inheritdoc />
        public IEnumerable<IRootTreeNode<TypedMediaSummary>> BuildTypedTree(IReadOnlyCollection<IMediaSummary> mediaSummaries)
        {
            var typedTreeBuilderContext = _typedContextFactory();
            return typedTreeBuilderContext.BuildTypedTree(mediaSummaries);
        }

        /// <inheritdoc />
        public IEnumerable<IRootTreeNode<TypedMediaSummary>> BuildTypedTree(IMediaSummarySet mediaSummaries)
        {
            var typedTreeBuilderContext = _typedContextFactory();
            return typedTreeBuilderContext.BuildTypedTree(mediaSummaries);
        }

        /// <inheritdoc />
        public IEnumerable<IRootTreeNode<TypedMediaSummary>> BuildTypedTree(
            IEnumerable<IRootTreeNode<IMediaSummary>> mediaSummaryTrees)
        {
            // Converts existing untyped trees rather than regrouping summaries.
            var typedTreeBuilderContext = _typedContextFactory();
            return typedTreeBuilderContext.BuildTypedTree(mediaSummaryTrees);
        }
    }
}
