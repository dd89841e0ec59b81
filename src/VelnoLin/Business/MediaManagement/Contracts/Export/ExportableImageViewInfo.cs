/*
 * Immutable description of one image view offered for export: its view id, media, descriptor and
 * frame type names, and workspace and view titles. Rendering is not done here; RenderBitmap hands
 * the instance itself to the IImageViewExportProvider given at construction, which returns the
 * bitmap and an optional resolution.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.Rendering;
using System.Windows;
using System.Windows.Media.Imaging;

namespace VelnoLin.Business.MediaManagement.Contracts.Export
{
    public class ExportableImageViewInfo
    {
        public ExportableImageViewInfo(Guid viewId, IMediaBaseModel mediaBase, string mediaDescriptorName,
            string mediaFrameTypeName, string workspaceType, string workspaceTitle, string viewTitle, IImageViewExportProvider provider)
        {
            ViewId = viewId;
            MediaBase = mediaBase;
            MediaDescriptorName = mediaDescriptorName;
            MediaFrameTypeName = mediaFrameTypeName;
            WorkspaceType = workspaceType;
            WorkspaceTitle = workspaceTitle;
            ViewTitle = viewTitle;
            Provider = provider;
        }

        public Guid ViewId { get; private set; }
        public IMediaBaseModel MediaBase { get; private set; }
        public string MediaDescriptorName { get; private set; }
        public string MediaFrameTypeName { get; private set; }
        public string WorkspaceType { get; private set; }
        public string WorkspaceTitle { get; private set; }
        public string ViewTitle { get; private set; }
        /// <summary>
        /// Internal so that code in this assembly, such as the copy constructor of
        /// ExportableImageViewInfoExt, can reach the provider that renders the view.
        /// </summary>
        internal IImageViewExportProvider Provider { get; private set; }

        public BitmapSource RenderBitmap(Size sizeLimit, VisualScaling scaling, out double? resolution)
        {
            return Provider.RenderExportableImageView(this, sizeLimit, scaling, out resolution);
        }
    }
}
