/*
 * Provides typed casts for wizard step views and view models, where each method makes two
 * Assertion calls on its argument and then casts it to the requested type.
 */
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.WizardEngine
{
    public static class IWizardStepViewExtensions
    {
        public static T CastTo<T>(this IWizardStepView view)
            where T : IWizardStepView
        {
            Assertion.NotNull(view, () => view);

            Assertion.TypeIs<T>(view);

            // The cast runs only after both Assertion calls have returned.
            return (T)view;
        }
    }

    public static class IWizardStepViewModelExtensions
    {
        public static T CastTo<T>(this IWizardStepViewModel viewModel)
            where T : IWizardStepViewModel
        {
            Assertion.NotNull(viewModel, () => viewModel);

            Assertion.TypeIs<T>(viewModel);

            return (T)viewModel;
        }
    }
}
