using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>
    /// Lets a frame that restores its annotations from stored data attach each one to itself.
    /// </summary>
    public interface IAnnotationModelInternal : IAnnotationModel
    {
        IMediaFrameModel Host { set; }
    }
}
