/*
 * Carries one image orientation value, which is set at construction and can still be changed
 * afterwards through the public setter.
 */
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Business.MediaManagement.Acquisition
{
    public class InternalInfo
    {
        public ImageOrientation ImageOrientation { get; set; }
        public InternalInfo(ImageOrientation imageOrientation)
        {
            ImageOrientation = imageOrientation;
        }
    }
}
