/*
 * Closes the application through two workflow steps. CloseApplicationWorkflow checks that both the
 * no-patient registration step and the close step can run, then runs them on the UI dispatcher in
 * that order. CloseApplicationWorkflowStep is the second of these: it is allowed only while the
 * app reports itself closable, and performing it publishes an app close request.
 */
using VelnoLin.Presentation.Shell.Contracts.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public class CloseApplicationWorkflow
    {
        private readonly IWorkflowManager _workflowManager;
        private readonly IUIDispatcherContext _uiDispatcherContext;

        public CloseApplicationWorkflow(IWorkflowManager workflowManager, IUIDispatcherContext uiDispatcherContext)
        {
            _workflowManager = workflowManager;
            _uiDispatcherContext = uiDispatcherContext;
        }

        /// <summary>
        /// The single &amp; evaluates both checks every time, even when the first one already
        /// fails.
        /// </summary>
        public bool CanExecute => _workflowManager.CanPerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(RegisterPatientPayload.NoPatient)
                                  & _workflowManager.CanPerformWorkflowStep<CloseApplicationWorkflowStep>();

        public void ExecuteIfPossible()
        {
            // The check is repeated inside the dispatched action so that the state is tested on
            // the UI thread just before the steps run; if it no longer holds, nothing is done.
            _uiDispatcherContext.Invoke(() =>
            {
                if (!CanExecute)
                {
                    return;
                }

                _workflowManager.PerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(RegisterPatientPayload.NoPatient);
                _workflowManager.PerformWorkflowStep<CloseApplicationWorkflowStep>();
            });
        }
    }

    public class CloseApplicationWorkflowStep : IWorkflowStep<Void>
    {
        private readonly IFenterixEventAggregator _eventAggregator;
        private readonly VelnoLin.Shell.Contracts.IAppClosable _appClosable;

        public CloseApplicationWorkflowStep(
            IFenterixEventAggregator eventAggregator,
            VelnoLin.Shell.Contracts.IAppClosable appClosable)
        {
            _eventAggregator = eventAggregator;
            _appClosable = appClosable;
        }

        public bool CanTerminate()
        {
            return false;
        }

        public bool CanPerform()
        {
            return _appClosable.IsAppClosable();
        }

        public void Perform()
        {
            // Publishing the request is the only effect of this step.
            _eventAggregator.GetEvent<ShellEvents.AppCloseRequest>().Publish(new AppCloseEventPayload(false));
        }

        public void OnTerminated()
        {
        }

        /// <summary>
        /// The Void overloads forward to the parameterless versions, so both call paths behave the
        /// same.
        /// </summary>
        public bool CanPerform(Void input)
        {
            return CanPerform();
        }

        public void Perform(Void input)
        {
            Perform();
        }
    }
}
