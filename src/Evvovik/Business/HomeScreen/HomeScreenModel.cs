/*
 * Shows the home screen once the workflow manager allows the patient-registration step with no
 * patient, and performs that step first. The view is created on the first call and kept in a
 * field. It is then registered with the layout manager on every call. An order Guid, when given,
 * is passed to the view model for selection. CanShowHomeScreen asks the same workflow question, so
 * callers can check it before calling.
 */
namespace Evvovik.Business.HomeScreen
{
  using System;

  using VelnoLin.Presentation.Common.Contracts;
  using VelnoLin.Shell.Contracts.Layout;

  using Presentation.HomeScreen.Contracts;

  using Evvovik.Business.HomeScreen.Contracts;
  using Evvovik.Sidexis.Business.Common.Contracts.Help;
  using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

  using VelnoLin.Tools.Context;

  using Resources = Evvovik.HomeScreen.Resources.Properties.Resources;

  /// <summary>
  /// Implementation of the <see cref="IHomeScreen"/>.
  /// </summary>
  public class HomeScreenModel : IHomeScreen, IHomeWorkflowStepContext
  {
    #region Fields

    private readonly ILayoutManager _layoutManager;
    private readonly IWorkflowManager _workflowManager;
    /// <summary>
    /// Null until the first allowed ShowHomeScreen; every later call reuses this same view.
    /// </summary>
    private LayoutableView _homeScreenView;

    #endregion

    public HomeScreenModel(ILayoutManager layoutManager, IWorkflowManager workflowManager)
    {
      _layoutManager = layoutManager;
      _workflowManager = workflowManager;
    }

    #region Public methods

    /// <inheritdoc />
    public void ShowHomeScreen(Guid? orderToSelect = null)
    {
      if (!_workflowManager.CanPerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(RegisterPatientPayload.NoPatient))
      {
        // Returns without showing anything and without reporting why when the step is not allowed.
        return;
      }

      _workflowManager.PerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(RegisterPatientPayload.NoPatient);

      if (_homeScreenView == null)
      {
        _homeScreenView = _layoutManager.CreateLayoutableView<IHomeScreenView, IHomeScreenViewModel, IHomeScreen>(ContextCategory.Main, this);
        _homeScreenView.RegisterContextHelp(Help.HelpFilename, Resources.HelpTitle);
      }

      // Runs on every call, including when the view already existed.
      _layoutManager.RegisterView(_homeScreenView);

      // Select the order if the caller provided one.
      if (orderToSelect.HasValue)
      {
        ((IView<IHomeScreenViewModel>)(IHomeScreenView)_homeScreenView.View).ViewModel.SelectOrder(orderToSelect.Value);
      }
    }

    #endregion

    #region Public properties

    public bool CanShowHomeScreen
    {
      get { return _workflowManager.CanPerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(RegisterPatientPayload.NoPatient); }
    }

    #endregion
  }
}
