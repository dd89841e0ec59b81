/*
 * Builds media summary containers from the root of a typed summary tree by delegating each request
 * to a context obtained from an injected factory. The typed-tree building it inherits is driven by
 * a separate context factory passed to the base class.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.MediaSummaryContainer
{
   public class MediaSummaryContainerBuilder : MediaSummaryTreeBuilder, IMediaSummaryContainerBuilder
   {
      private readonly Func<MediaSummaryContainerBuilderContext> _context;

      public MediaSummaryContainerBuilder
      (
         Func<MediaSummaryTypedTreeBuilderContext> typedContextFactory,
         Func<MediaSummaryContainerBuilderContext> context
      )
      : base(typedContextFactory)
      {
         _context = context;
      }

      public IEnumerable<IMediaSummaryContainer> BuildContainer(IRootTreeNode<TypedMediaSummary> rootTreeNode)
      {
         // The context factory is invoked on every call rather than once in the constructor, so
         // each BuildContainer uses whatever context instance the factory supplies at that moment.
         // The root node is passed through unchanged, and the resulting sequence is returned as
         // is.
         return _context().BuildContainer(rootTreeNode);
      }
   }
}
