/*
 * Extends ExportableImageViewInfo with a workspace instance number, built either from the full
 * argument list or by copying an existing info.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.Export
{
    public class ExportableImageViewInfoExt : ExportableImageViewInfo
    {
        public ExportableImageViewInfoExt(Guid viewId, IMediaBaseModel mediaBase, string mediaDescriptorName,
            string mediaFrameTypeName, string workspaceType, string workspaceTitle, string viewTitle,
            IImageViewExportProvider provider, int workspaceInstance)
            : base(viewId, mediaBase, mediaDescriptorName, mediaFrameTypeName, workspaceType, workspaceTitle, viewTitle, provider)
        {
            WorkspaceInstance = workspaceInstance;
        }

        /// <summary>
        /// Copies every field of the given info, including its internal Provider, so RenderBitmap
        /// on the copy renders through the same provider; a null info throws on the first property
        /// read.
        /// </summary>
        public ExportableImageViewInfoExt(ExportableImageViewInfo exportableImageViewInfo, int workspaceInstance)
            : base(exportableImageViewInfo.ViewId, exportableImageViewInfo.MediaBase, exportableImageViewInfo.MediaDescriptorName,
            exportableImageViewInfo.MediaFrameTypeName, exportableImageViewInfo.WorkspaceType, exportableImageViewInfo.WorkspaceTitle,
            exportableImageViewInfo.ViewTitle, exportableImageViewInfo.Provider)
        {
            WorkspaceInstance = workspaceInstance;
        }

        /// <summary>
        /// Set only by the constructors, each of which takes it as the extra argument.
        /// </summary>
        public int WorkspaceInstance { get; private set; }
    }
}
