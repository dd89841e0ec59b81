namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>
    /// Shows how the slice or panorama of a volume lies in the patient (a small orientation figure).
    /// </summary>
    public interface IOrientationIndicator3DAnnotationModel : IAnnotationModel, IContainsVisualElementScale
    {
    }
}
