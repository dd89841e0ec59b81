/*
 * Declares no members of its own; all behaviour comes from WidgetAnnotationInteraction.
 */
using VelnoLin.Business.MediaManagement.Contracts.Interaction;

namespace VelnoLin.Business.MediaManagement.Interaction
{
    public class ReferenceMeasurementInteraction : WidgetAnnotationInteraction
    {
    }
}
