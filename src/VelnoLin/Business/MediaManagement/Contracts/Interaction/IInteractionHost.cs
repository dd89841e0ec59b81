/*
 * Host that holds one current interaction, checks whether it can handle a given one, and sets it.
 */
using System.ComponentModel;

namespace VelnoLin.Business.MediaManagement.Contracts.Interaction
{
    public interface IInteractionHost : INotifyPropertyChanged
    {
         IInteraction Interaction { get; }
         bool CanHandleInteraction(IInteraction interaction);
         void SetInteraction(IInteraction interaction);
    }
}
