namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>
    /// A line drawn freely through the anchors the user places.
    /// </summary>
    public interface IFreeLineDrawingAnnotationModel : IAnchoredAnnotationModel, IWidgetAnnotationModel
    {
    }
}
