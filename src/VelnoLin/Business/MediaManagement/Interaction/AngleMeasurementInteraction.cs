/*
 * An angle measurement interaction that adds nothing to WidgetAnnotationInteraction.
 */
namespace VelnoLin.Business.MediaManagement.Interaction
{
    public class AngleMeasurementInteraction : WidgetAnnotationInteraction
    {
    }
}
