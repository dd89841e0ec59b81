using System;
using System.Collections.Generic;
using System.ComponentModel;
using VelnoLin.Tools;
using VelnoLin.Tools.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Extensions.Memory;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    /// <summary>
    /// Provides a mechanism to group media and media workspaces.
    /// The user may open the same media workspace many times, so this
    /// object keeps track of all of them.
    /// </summary>
    public interface IMediaSessionModel : INotifyPropertyChanged, IClosable, IIdentifyable
    {
        /// <summary>
        /// Set at creation and changed only through UpdateCreationTimeStamp on the internal
        /// interface, for example when a session is restored.
        /// </summary>
        DateTime CreationTimeStamp { get; }
        DateTime LastModified { get; }
        string Title { get; }
        bool IsAnonymous { get; }
        IMediaWorkspaceSelectionStrategy DefaultSelectionStrategy { get; }

        /// <summary>
        /// Settable so the UI can switch the active workspace; it is expected to be one of
        /// OpenMediaWorkspaces.
        /// </summary>
        IMediaWorkspaceModel CurrentMediaWorkspace { get; set; }

        IFenterixReadOnlyList<IMediaWorkspaceModel> OpenMediaWorkspaces { get; }

        int MediaSessionId { get; }
        /// <summary>
        /// Nullable because a session may exist before it is bound to a patient.
        /// </summary>
        Guid? PatientGuid { get; }

        /// <summary>
        /// Puts the given media in an open media workspace, or a new one if the given
        /// state makes sense.
        /// </summary>
        /// <param name="media">The media to add.</param>
        /// <param name="receivingWorkspace">This is the workspace that receives the media addition.</param>
        /// <param name="mediaFrames">The output of the media frames that were added to the receiving workspace.</param>
        /// <returns>True if the media was added to a workspace, false otherwise.</returns>
        bool TryAddMedia(IEnumerable<IMediaSummaryContainer> media, out IMediaWorkspaceModel receivingWorkspace, out IEnumerable<IMediaFrameModel> mediaFrames);

        /// <summary>
        /// Given the ordered selection strategy, a workspace will be selected to add the given media to.
        /// </summary>
        /// <param name="workspaceSelector">
        /// The strategy that will select the first workspace out of a fixed list of workspaces and given media. For example, we should query
        /// the workspaces in this session first (priority), and then if no workspace can be found,
        /// then look at workspaces. </param>
        /// <param name="media">The media to add.</param>
        /// <param name="receivingWorkspace">This is the workspace that receives the media addition.</param>
        /// <param name="mediaFrames">The output of the media frames that were added to the receiving workspace.</param>
        /// <returns>True if the media was added to a workspace, false otherwise.</returns>
        bool TryAddMedia(IMediaWorkspaceSelectionStrategy workspaceSelector, IEnumerable<IMediaSummaryContainer> media, out IMediaWorkspaceModel receivingWorkspace, out IEnumerable<IMediaFrameModel> mediaFrames);

        /// <summary>
        /// Estimates the memory needed before TryAddMedia is called, so a load can be refused
        /// before any workspace changes.
        /// </summary>
        IEnumerable<MemCostToken> CalcTryAddMediaMemCost(IEnumerable<IMediaSummaryContainer> media);

        /// <summary>
        /// Must be given the same selector as the later TryAddMedia call, or the estimate may
        /// describe a different workspace.
        /// </summary>
        IEnumerable<MemCostToken> CalcTryAddMediaMemCost(IMediaWorkspaceSelectionStrategy selector, IEnumerable<IMediaSummaryContainer> media);

        /// <summary>
        /// Deploy new 'dependent frames' to receiving media workspaces.
        /// </summary>
        bool TryAddFrames(IMediaWorkspaceSelectionStrategy workspaceSelector, AddFramesContext addFramesContext, out IMediaWorkspaceModel receivingWorkspace);

        /// <summary>
        /// An empty result means the workspace may be removed; otherwise each objection explains
        /// why it may not.
        /// </summary>
        IEnumerable<QueryObjection> CanRemoveQuery(IMediaWorkspaceModel workspace);
        void Add(IMediaWorkspaceModel workspace);
        void Remove(IMediaWorkspaceModel workspace);

        /// <summary>
        /// The int result comes from the implementation; check it there before relying on its
        /// meaning.
        /// </summary>
        int RemoveCurrentWorkspace();
    }
}
