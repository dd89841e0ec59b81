/*
 * Adds nothing to WidgetAnnotationInteraction, so checks for that base also match it.
 */
namespace VelnoLin.Business.MediaManagement.Interaction
{
    public class FreeLineDrawingInteraction : WidgetAnnotationInteraction
    {
    }
}
