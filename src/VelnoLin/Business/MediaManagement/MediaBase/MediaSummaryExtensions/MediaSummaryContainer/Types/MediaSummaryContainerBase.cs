/*
 * Base for media summary containers. The constructor stores the shared context, defers building
 * the info record until Info is first read, and registers the new instance with the context.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    internal abstract class MediaSummaryContainerBase : IMediaSummaryContainer
    {
        private readonly Lazy<ContainerInfo> _info;

        protected MediaSummaryContainerBase(ContainerContext containerContext)
        {
            ContainerContext = containerContext;
            // GetInfo is deferred because it reads fields that derived constructors assign only
            // after this base constructor returns. Calling it here would see those fields unset.
            _info = new Lazy<ContainerInfo>(GetInfo);

            // Registration happens before the derived constructor body runs.
            containerContext.RegisterContainer(this);
        }

        protected abstract ContainerInfo GetInfo();

        public ContainerInfo Info => _info.Value;

        public IContainerContext ContainerContext { get; private set; }

        public abstract IEnumerable<IMediaSummary> GetContainingSummaries();
    }
}
