/*
 * Invalidates cached repository images. Preview images are invalidated by path, and small or big
 * descriptor icons either by descriptor model or by logical name, matching the getters of
 * IImageRepository.
 */
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;

namespace VelnoLin.Business.MediaManagement.Contracts
{
    public interface IImageRepoCacheController
    {
        void InvalidatePreviewImage(string previewPath);

        void InvalidateDescriptorIcon(IMediaBaseDescriptorModel descriptor);
        void InvalidateBigDescriptorIcon(IMediaBaseDescriptorModel descriptor);

        void InvalidateDescriptorIcon(string descriptorLogicalName);
        void InvalidateBigDescriptorIcon(string descriptorLogicalName);
    }
}
