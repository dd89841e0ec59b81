/*
 * Free text annotation inside an oriented rectangle, with settable text, text size, an integer
 * mode value, an initial scene resolution and an original projection plane.
 */
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    public interface IFreeTextAnnotationModel : IRectangleAnnotationModel, IWidgetAnnotationModel
    {
        string Text { get; set; }

        double InitialSceneResolution { get; set; }

        double TextSize { get; set; }

        int TextModeValue { get; set; }

        OrientedRectangle OriginalProjectionPlane { get; set; }
    }
}
