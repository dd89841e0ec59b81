using VelnoLin.Business.Provisioning.WizardEngine;

namespace VelnoLin.Business.Provisioning.ViewModel
{
    /// <summary>
    ///     Interface defining a view model for a <see cref="IWizardStepView" /> instance.
    ///     Such a view model holds the currently displayed step view.
    /// </summary>
    public interface IWizardViewModel
    {
        /// <summary>
        ///     Gets or sets the currently displayed <see cref="IWizardStepViewModel" /> instance.
        /// </summary>
        IWizardStepViewModel ContentItem { get; set; }
    }
}
