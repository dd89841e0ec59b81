using System;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using WELVEZA.Presentation;

namespace WELVEZA.Business
{
    /// <summary>
    /// Only device-selection requests have an effect. Enable, disable, subscribe and add requests
    /// are logged and dropped, so the events are never raised here and the properties keep their
    /// defaults.
    /// </summary>
    public class WorkflowManager : IWorkflowManager
    {
        /// <summary>
        /// E: The logger.
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// E: The welveza model.
        /// </summary>
        private WelvezaModel _welvezaModel;

        /// <summary>
        /// E: The UI dispatcher context.
        /// </summary>
        private readonly IUIDispatcherContext _uiDispatcherContext;

        public event Action<bool> EnableWorkflowChanged;
        public event Action<ActiveWorkflowChangedEventArgs> ActiveWorkflowChanged;
        public event Action<object, CanPerformWorkflowChangedEventArgs> CanPerformWorkflowStepChanged;
        public event Action<object, WorkflowStepAddedEventArgs> WorkflowStepAdded;

        /// <summary>
        /// Never set in this class, so it stays null.
        /// </summary>
        public IWorkflowStep ActiveWorkflowStep { get; private set; }
        public IWorkflowStep PreviousWorkflowStep { get; private set; }
        /// <summary>
        /// Stays false, since EnableWorkflow and DisableWorkflow do not change it.
        /// </summary>
        public bool IsWorkflowEnabled { get; private set; }

        /// <summary>
        /// M: Initializes a new instance of the <see cref="WorkflowManager" /> class.
        /// </summary>
        /// <param name="loggerService">E: The logger service.</param>
        /// <param name="welvezaModel">E: The welveza model.</param>
        /// <param name="uiDispatcherContext">E: The UI dispatcher context.</param>
        public WorkflowManager(ILoggerService loggerService, WelvezaModel welvezaModel, IUIDispatcherContext uiDispatcherContext)
        {
            _logger = loggerService.GetLogger(GetType());
            _welvezaModel = welvezaModel;
            _uiDispatcherContext = uiDispatcherContext;
        }

        /// <summary>
        /// M: Performs the specified workflow step.
        /// </summary>
        public void PerformWorkflowStep<TStep>() where TStep : IWorkflowStep
        {
            // This message is logged for every requested step type, not only for device selection.
            _logger.Debug("Performing DeviceSelectionWorkflowStep");
            // Runs on the UI dispatcher because closing the selection dialog touches WPF objects
            // that belong to the UI thread.
            _uiDispatcherContext.Invoke(() => CheckRetrieveWorkflowStep<TStep>());
        }

        /// <summary>
        /// M: Performs the specified workflow step.
        /// </summary>
        public void PerformWorkflowStep<TStep, TPayload>(TPayload input) where TStep : IWorkflowStep<TPayload>
        {
            // The payload is never used; the call behaves exactly like the step request without
            // input.
            _logger.Debug("Performing DeviceSelectionWorkflowStep TPayload");
            PerformWorkflowStep<TStep>();
        }

        /// <summary>
        /// M: Enables the workflow.
        /// </summary>
        public void EnableWorkflow()
        {
            _logger.Debug("EnableWorkflow ignored.");
        }

        /// <summary>
        /// M: Disables the workflow.
        /// </summary>
        public void DisableWorkflow()
        {
            _logger.Debug("DisableWorkflow ignored.");
        }

        /// <summary>
        /// M: Subscribes for workflow step events.
        /// </summary>
        public void SubscribeForWorkflowStepEvents()
        {
            _logger.Debug("SubscribeForWorkflowStepEvents ignored.");
        }

        /// <summary>
        /// M: Adds a workflow step.
        /// </summary>
        public void AddWorkflowStep(IWorkflowStep step)
        {
            _logger.Debug("AddWorkflowStep ignored.");
        }

        /// <summary>
        /// M: Closes the selection dialog.
        /// </summary>
        private void CheckRetrieveWorkflowStep<TStep>() where TStep : IWorkflowStep
        {
            // Compares the full type name as text, so only a step type with exactly this namespace
            // and name closes the dialog; any other step type requested here does nothing.
            if (typeof(TStep).ToString() == "Evvovik.Sidexis.Business.Common.Contracts.Workflow.DeviceSelectionWorkflowStep")
            {
                _logger.Info("DeviceSelectionWorkflowStep");
                _welvezaModel.OnClosing();
            }
        }
    }
}
