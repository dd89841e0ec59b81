using System;
using System.Collections.Generic;
using VelnoLin.Tools;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    /// <summary>
    /// The schema is 
    /// media session -> media workspace -> media frame.
    ///
    /// An example of a media workspace:
    /// Basic // carousel, 2d layout, etc.
    ///
    /// This application will utilitize a few different types of media workspace
    /// to start:
    /// 1. 2D Layout. Something that has multiple media frames on it, different
    /// preferences per media frame.
    ///
    /// 2. Carousel Workspace (Linked)
    /// </summary>
    public interface IMediaWorkspaceModel : 
        IMediaWorkspaceBase,
        IIdentifyable,
        IClosable,
        IDataTarget<IMediaSummaryContainer>
    {
        /// <summary>
        /// In this case, 'time-stamp' refers to when this workspace was created --
        /// NOT necessarily the same as when the media was captured.
        /// </summary>
        DateTime CreationTimeStamp { get; }

        /// <summary>
        /// For a carousel through a directory of DICOM, this will be the file name
        /// of that specific slice (instance), not the file directory name, or series
        /// name.
        /// <remarks>
        /// This is considered 'the' title of the workspace, and used for UI elements.
        /// </remarks>
        /// </summary>
        string Title { get; set; }
        /// <summary>
        /// Key differs from the Guid; ISessionPersistenceAware can update, reset or clear it during
        /// save and restore.
        /// </summary>
        int Key { get; }

        /// <summary>
        /// The frame that is currently being adjusted.
        /// </summary>
        IMediaFrameModel CurrentMediaFrame { get; set; }

        /// <summary>
        /// Collection of media frames opened in this workspace. For example - images on 2d layout.
        /// </summary>
        IFenterixReadOnlyList<IMediaFrameModel> MediaFrames {get;}
        /// <summary>
        /// Lists the media behind MediaFrames; one media object may supply several frames.
        /// </summary>
        IFenterixReadOnlyList<IMediaBaseModel> Media { get; }

        

        /// <summary>
        /// The frames output lists only the frames created by this call, not every frame in the
        /// workspace.
        /// </summary>
        void Add(IEnumerable<IMediaSummaryContainer> media, out IEnumerable<IMediaFrameModel> frames);
        void Add(AddFramesContext addFramesContext);
        void Add(AddFramesContext addFramesContext, out IEnumerable<IMediaFrameModel> frames);

        /// <summary>
        /// Empty means the frames may be removed; call this before Remove.
        /// </summary>
        IEnumerable<QueryObjection> CanRemoveQuery(IEnumerable<IMediaFrameModel> frames);

        void Remove(IEnumerable<IMediaFrameModel> frames);
    }
}
