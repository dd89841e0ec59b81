/*
 * Declares three export contracts: one lists extended view descriptions, one also renders a chosen
 * view to a bitmap, and a registrar adds and removes rendering providers.
 */
using VelnoLin.Tools.Extensions.Rendering;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;

namespace VelnoLin.Business.MediaManagement.Contracts.Export
{
    public interface IExportableImageViewProvider : INotifyPropertyChanged
    {
        IEnumerable<ExportableImageViewInfoExt> ExportableImageViewInfo { get; }
    }

    public interface IImageViewExportProvider : INotifyPropertyChanged
    {
        IEnumerable<ExportableImageViewInfo> ExportableImageViewInfo { get; }
        /// <summary>
        /// Rendering is bounded by limitSize and scales canvas elements by the given factor. The
        /// resolution is nullable, so a provider can report none.
        /// </summary>
        BitmapSource RenderExportableImageView(ExportableImageViewInfo viewInfo, Size limitSize, VisualScaling canvasElementsScalingFactor, out double? resolution);
    }

    public interface IImageViewExportProviderRegistrar
    {
        void RegisterProvider(IImageViewExportProvider provider);
        void UnregisterProvider(IImageViewExportProvider provider);
    }
}
