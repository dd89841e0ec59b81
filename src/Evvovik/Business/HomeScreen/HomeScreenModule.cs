/*
 * Registers the reminder configuration model and the home screen model with the container as
 * singletons, the latter under both the home screen and the workflow-step-context contracts. At
 * start-up it resolves the reminder configuration, whose construction loads the stored reminders
 * and adds its settings category. It then adds or renames the fixed reminders.
 */
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;

namespace Evvovik.Business.HomeScreen
{
  using Evvovik.Business.HomeScreen.Contracts;
  using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

  /// <summary>
  /// Module for the <see cref="IHomeScreen"/>.
  /// </summary>
  /// <remarks>
  /// <para>
  /// Workflow Type: <see cref="PatientRegistrationWorkflowStep"/>.
  /// </para>
  /// </remarks>
  [FenterixModule(ModuleName = "Business.HomeScreen")]
  public class HomeScreenModule : FenterixModuleBase
  {
    /// <inheritdoc />
    public override void OnPreInitialization(IFenterixContainer container)
    {
      container.RegisterSingletonInstance<IReminderConfigurationModel, ReminderConfigurationModel>();

      container.RegisterSingletonInstance<IHomeWorkflowStepContext, HomeScreenModel>();
      container.RegisterSingletonInstance<IHomeScreen, HomeScreenModel>();
    }

    public override void OnStartUp(IFenterixContainer container)
    {
      // Create reminder if not exists.
      container.Resolve<IReminderConfigurationModel>().AddNeededRemindersIfNecessary();
    }
  }
}
