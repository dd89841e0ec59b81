/*
 * Adds no members; it inherits only InteractionBase's start, finish and cancel events.
 */
namespace VelnoLin.Business.MediaManagement.Interaction
{
    public class NoSpecificInteraction : InteractionBase
    {
    }
}
