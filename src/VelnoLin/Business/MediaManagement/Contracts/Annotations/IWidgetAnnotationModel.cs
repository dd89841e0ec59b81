namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>
    /// Annotation that the user draws and edits through an interactive scene widget (measurements,
    /// free lines, free text).
    /// </summary>
    public interface IWidgetAnnotationModel : IAnnotationModel
    {
    }
}
