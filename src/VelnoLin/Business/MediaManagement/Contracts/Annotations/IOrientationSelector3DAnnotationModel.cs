namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>
    /// Lets the user turn a 3D frame to a standard view; the view is the rotation of the frame it
    /// annotates.
    /// </summary>
    public interface IOrientationSelector3DAnnotationModel : IAnnotationModel, IContainsVisualElementScale
    {
    }
}
