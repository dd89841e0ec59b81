/*
 * Abstract base with no members of its own, shared by the annotation tools.
 */
namespace VelnoLin.Business.MediaManagement.Interaction
{
    public abstract class WidgetAnnotationInteraction : InteractionBase
    {
    }
}
