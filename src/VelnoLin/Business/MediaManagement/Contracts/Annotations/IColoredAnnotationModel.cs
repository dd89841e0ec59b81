using VelnoLin.Business.MediaManagement.Contracts.MediaAspects;

namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>
    /// Annotation drawn with a color and a line thickness.
    /// </summary>
    public interface IColoredAnnotationModel : IAnnotationModel, IContainsColor, IContainsThickness
    {
    }
}
