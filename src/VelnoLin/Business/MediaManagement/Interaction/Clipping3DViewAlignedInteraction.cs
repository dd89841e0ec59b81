/*
 * Adds nothing to Clipping3DInteraction, so type checks against that base also match it.
 */
namespace VelnoLin.Business.MediaManagement.Interaction
{
    public class Clipping3DViewAlignedInteraction : Clipping3DInteraction
    {
    }
}
