/*
 * Colored annotation drawn as a line, adding a settable WPF DashStyle to the color and thickness
 * contracts.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaAspects;
using System.Windows.Media;

namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    public interface IColoredLineAnnotationModel : IColoredAnnotationModel, IContainsColor, IContainsThickness
    {
        DashStyle Style { get; set; }
    }
}
