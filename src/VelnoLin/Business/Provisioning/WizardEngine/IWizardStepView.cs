namespace VelnoLin.Business.Provisioning.WizardEngine
{
    /// <summary>
    ///     Interface that represents a wizard step view.
    ///     A wizard step view is the presentation or UI related layer of a wizard step.
    /// </summary>
    public interface IWizardStepView
    {
        /// <summary>
        ///     Called to connect this view to an instance of <see cref="IWizardStepViewModel" />.
        /// </summary>
        /// <param name="viewModel">The <see cref="IWizardStepViewModel" /> instance this view should interact with. Must not be null.</param>
        void ConnectWith(IWizardStepViewModel viewModel);
    }
}
