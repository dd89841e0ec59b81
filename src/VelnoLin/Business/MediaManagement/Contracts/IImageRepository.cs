/*
 * Supplies preview images by path, and small or big descriptor icons by descriptor model or
 * logical name, all as WPF BitmapImage objects. Preview loading comes in a synchronous form and in
 * a cancellable async form, both with forceFetch defaulting to false. Each icon getter has a
 * matching invalidation method on IImageRepoCacheController.
 */
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace VelnoLin.Business.MediaManagement.Contracts
{
    public interface IImageRepository
    {
        BitmapImage GetPreviewImage(string previewPath, bool forceFetch = false);

        Task<BitmapImage> GetPreviewImageAsync(string previewPath, 
                                               bool forceFetch = false,
                                               CancellationToken cancellationToken = default);

        BitmapImage TryGetDescriptorIcon(IMediaBaseDescriptorModel descriptor);

        BitmapImage TryGetBigDescriptorIcon(IMediaBaseDescriptorModel descriptor);

        BitmapImage TryGetDescriptorIcon(string descriptorLogicalName);

        BitmapImage TryGetBigDescriptorIcon(string descriptorLogicalName);
    }
}
