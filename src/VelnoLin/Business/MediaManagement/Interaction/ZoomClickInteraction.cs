/*
 * Inherits everything from InteractionBase and declares no members itself.
 */
using VelnoLin.Business.MediaManagement.Contracts.Interaction;

namespace VelnoLin.Business.MediaManagement.Interaction
{
    public class ZoomClickInteraction : InteractionBase
    {
    }
}
