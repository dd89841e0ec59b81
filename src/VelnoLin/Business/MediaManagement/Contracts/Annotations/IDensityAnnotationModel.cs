namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>
    /// Marks a density measurement in a frame.
    /// </summary>
    public interface IDensityAnnotationModel : IAnnotationModel
    {
    }
}
