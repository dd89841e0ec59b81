/*
 * Picks which frames of a workspace count for export: a workspace that also implements
 * IExportableMediaWorkspace supplies its own exportable list, and any other workspace exports all
 * its MediaFrames.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base
{
    public static class ExportableMediaWorkspaceExtensions
    {
        public static bool HasExportableMediaFrames(this IMediaWorkspaceModel mediaWorkspaceModel)
        {  
            // Any stops at the first frame, so a lazy sequence is not enumerated to the end.
            return GetExportableMediaFrames(mediaWorkspaceModel).Any();
        }

        public static IEnumerable<IMediaFrameModel> GetExportableMediaFrames(this IMediaWorkspaceModel mediaWorkspaceModel)
        {
            if (mediaWorkspaceModel is IExportableMediaWorkspace exportableMediaWorkspace) 
                return exportableMediaWorkspace.ExportableMediaFrames; 

            return mediaWorkspaceModel.MediaFrames;
        }
    }
}
