using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace
{
    /// <summary>
    /// IMediaWorkspacePrototypeExternalDependency is defined to inject external dependencies from an overlay layer into a workspace instance.
    /// The responsibility of this interface is to express external facts that is interesting for an workspace external.
    /// The outside of the instance is not interested in workspace internals.
    /// </summary>
    public interface IMediaWorkspacePrototypeExternalDependency
    {
        /// <summary>
        /// Three CanAdd overloads cover base models, summary containers and frames at the prototype
        /// level.
        /// </summary>
        bool CanAdd(IEnumerable<IMediaBaseModel> media);

        bool CanAdd(IEnumerable<IMediaSummaryContainer> mediaSummaryContainers);

        bool CanAdd(IEnumerable<IMediaFrameModel> frames);

        /// <summary>
        /// Makes one instance dependency for each workspace instance; that dependency is closable
        /// through IClosable.
        /// </summary>
        IMediaWorkspaceInstanceExternalDependency Create(IMediaWorkspaceModel instance);
    }
}
