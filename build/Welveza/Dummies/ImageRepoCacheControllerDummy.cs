/*
 * Implements the image repository cache controller contract so that every invalidation method,
 * whether given a preview path, a descriptor model or a descriptor logical name, returns
 * immediately without touching any cache.
 */
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;

namespace WELVEZA.Dummies
{
    public class ImageRepoCacheControllerDummy : IImageRepoCacheController
    {
        public void InvalidatePreviewImage(string previewPath)
        {
        }

        public void InvalidateDescriptorIcon(IMediaBaseDescriptorModel descriptor)
        {
        }

        public void InvalidateBigDescriptorIcon(IMediaBaseDescriptorModel descriptor)
        {
        }

        public void InvalidateDescriptorIcon(string descriptorLogicalName)
        {
        }

        public void InvalidateBigDescriptorIcon(string descriptorLogicalName)
        {
        }
    }
}
