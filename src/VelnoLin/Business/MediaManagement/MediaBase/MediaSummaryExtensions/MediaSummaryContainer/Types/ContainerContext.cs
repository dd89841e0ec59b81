/*
 * Collects the containers registered against one root tree node of typed media summaries, so the
 * whole set can be enumerated later. Containers are added through RegisterContainer in creation
 * order. Container returns a snapshot copy, so enumerating it is not disturbed by registrations
 * made in the meantime.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    using MediaSummary = VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes;
    public class ContainerContext : IContainerContext
    {
        private readonly List<IMediaSummaryContainer> _container;

        public ContainerContext(IRootTreeNode<MediaSummary.Types.TypedMediaSummary> contextRoot)
        {
            _container = new List<IMediaSummaryContainer>();
            ContextRoot = contextRoot;
        }

        internal void RegisterContainer(IMediaSummaryContainer container)
        {
            // There is no duplicate check, so registering the same container twice lists it twice.
            _container.Add(container);
        }

        public IEnumerable<IMediaSummaryContainer> Container => _container.ToList();
        public IRootTreeNode<MediaSummary.Types.TypedMediaSummary> ContextRoot { get; private set; }
    }
}
