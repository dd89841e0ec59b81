namespace Evvovik.Business.Reporting.Contracts
{
    /// <summary>
    /// Carries out actions of type <typeparamref name="TAction"/> on a view, e.g. the zoom actions of the
    /// print preview on its document viewer.
    /// </summary>
    public interface IInteractionContext<in TAction>
    {
        bool CanInteract(TAction action);

        void Interact(TAction action);
    }

    /// <summary>
    /// A model that the view hands its <see cref="IInteractionContext{TAction}"/> to; null while no view
    /// shows the model.
    /// </summary>
    public interface IInteractionContextTarget<TAction>
    {
        IInteractionContext<TAction> InteractionContext { get; set; }
    }
}
