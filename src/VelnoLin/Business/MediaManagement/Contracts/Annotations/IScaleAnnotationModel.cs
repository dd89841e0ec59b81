namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>
    /// The scale bar of a frame; a frame holds at most one.
    /// </summary>
    public interface IScaleAnnotationModel : IAnnotationModel, IContainsVisualElementScale
    {
    }
}
