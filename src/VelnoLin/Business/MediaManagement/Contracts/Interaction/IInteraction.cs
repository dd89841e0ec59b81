/*
 * Lifecycle contract for an interaction: start, finish or cancel, each with a matching event that
 * passes the interaction.
 */
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.Interaction
{
    public interface IInteraction
    {
        event Action<IInteraction> InteractionFinished;
        event Action<IInteraction> InteractionStarted;
        event Action<IInteraction> InteractionCanceled;

        void Start();
        void Finish();
        void Cancel();
    }
}
