using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Types;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace
{
    /// <summary>
    /// IMediaWorkspaceInstanceExternalDependency is defined to inject external dependencies from a overlay layer into a workspace instance.
    /// The responsibility of this interface is to express external facts that is interesting for an workspace external.
    /// The outside of an workspace is not interested in workspace internals. 
    /// This coupling should be wired by an overlay workspace. The following sequence diagram show a 
    /// workflow between a workspace instance (w-inst) and a workspace external (w-ext):
    /// sequenceDiagram
    /// participant w-ext
    /// participant w-inst
    /// w-ext->>w-inst: CanAdd
    /// w-ext->>w-inst: PreAdd
    /// w-inst->>w-inst: Add by model
    /// w-ext->>w-inst: PostAdd
    /// w-ext->>w-inst: CanRemove
    /// w-ext->>w-inst: PreRemove
    /// w-inst->>w-inst: remove by model
    /// w-ext->>w-inst: PostRemove
    /// </summary>
    public interface IMediaWorkspaceInstanceExternalDependency : IClosable
    {
        /// <summary>
        /// Checks media containers before any frame exists, which is the first step of the add
        /// sequence.
        /// </summary>
        bool CanAdd(IEnumerable<IMediaSummaryContainer> mediaSummaryContainers);

        /// <summary>
        /// Checks frames that already exist, before they are added.
        /// </summary>
        bool CanAdd(IEnumerable<IMediaFrameModel> frames);

        // frame pre add and pre remove
        void PreAdd(IEnumerable<IMediaBaseModel> media);

        /// <summary>
        /// Called after the workspace has added the frames by their model.
        /// </summary>
        void PostAdd(IEnumerable<IMediaFrameModel> frames);

        /// <summary>
        /// Each returned objection blocks the removal; none returned means removal may go ahead.
        /// </summary>
        IEnumerable<QueryObjection> CanRemoveQuery(IEnumerable<IMediaFrameModel> frames);

        /// <summary>
        /// Called before the workspace removes the frames.
        /// </summary>
        void PreRemove(IEnumerable<IMediaFrameModel> frames);

        /// <summary>
        /// Called after removal, so cleanup here must not rely on the frames still being in the
        /// workspace.
        /// </summary>
        void PostRemove(IEnumerable<IMediaFrameModel> frames);

        // workspace
        void PostLayoutCompleted();
    }
}
