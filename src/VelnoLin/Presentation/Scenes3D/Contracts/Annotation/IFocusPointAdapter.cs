using System.Windows.Media;

namespace VelnoLin.Presentation.Scenes3D.Contracts.Annotation
{
    /// <summary>
    /// Interface for focus point style.
    /// </summary>
    /// <seealso cref="VelnoLin.Presentation.Scenes3D.Contracts.Annotation.IAnnotationAdapter" />
    public interface IFocusPointAdapter : IAnnotationAdapter
    {
        /// <summary>
        /// Gets / sets line color.
        /// </summary>
        Color LineColor { get; set; }
    }
}
