/*
 * Maps a forward and a back key onto workflow navigation: Next and Back look at the manager's
 * active step and try to perform the step that follows or precedes it, returning whether a step
 * was performed. Each attempt asks the manager first, so a refused step yields false rather than
 * an exception. The handler subscribed in the constructor records where Back should return from
 * the output overview, which can be reached from examination, media display or plan-and-treat.
 */
using System.Linq;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Sidexis.Business.Common.Workflow
{
    public class KeyWorkflow : IKeyWorkflow
    {
        private readonly IWorkflowManager _workflowManager;
        /// <summary>
        /// Target of Back from the output overview; kept current by ActiveWorkflowChanged.
        /// </summary>
        private IWorkflowStep _backNavigationWorkflowStep;

        public KeyWorkflow(IWorkflowManager workflowManager)
        {
            _workflowManager = workflowManager;
            _workflowManager.ActiveWorkflowChanged += ActiveWorkflowChanged;
            _backNavigationWorkflowStep = null;
        }

        public bool Next()
        {
            if (_workflowManager.ActiveWorkflowStep is HomeWorkflowStep || _workflowManager.ActiveWorkflowStep is PatientRegistrationWorkflowStep)
            {
                return TryPerformWorkflowStep<PatientSelectionWorkflowStep, PatientSelectionParameter>(null); // navigate to patient search
            }
            // A selected patient is first registered and then routed: without LatestMediaDate to
            // device selection, with it to media selection. If registration succeeds but the next
            // step is refused, registration stays the active step and false is returned.
            if (_workflowManager.ActiveWorkflowStep is PatientSelectionWorkflowStep pss)
            {
                var activePatient = pss.SelectedPatient;
                if (activePatient == null)
                {
                    return false;
                }
                if (!TryPerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(new RegisterPatientPayload(activePatient.Guid)))
                {
                    return false;
                }
                if(!activePatient.LatestMediaDate.HasValue)
                {
                    return TryPerformWorkflowStep<DeviceSelectionWorkflowStep, DeviceSelectionPayload>(null);
                }
                else
                {
                    return TryPerformWorkflowStep<MediaSelectionWorkflowStep, Void>(null);
                }
            }

            // Fallback order: display the selected media if any, else examination, else
            // plan-and-treat, else false.
            if (_workflowManager.ActiveWorkflowStep is MediaSelectionWorkflowStep mss)
            {
                var treatmentPlanAndTreatStep = _workflowManager.TryRetrieveWorkflowStep<IPlanAndTreatWorkflowStep>();
                if (mss.SelectedMedia != null && mss.SelectedMedia.Any())
                {
                    return TryPerformWorkflowStep<DisplayMediaWorkflowStep, DisplayMediaPayload>(new DisplayMediaPayload(mss.SelectedMedia, null));
                }
                else if (TryPerformWorkflowStep<ExaminationWorkflowStep>())
                {
                    return true;
                }
                else if (treatmentPlanAndTreatStep != null && _workflowManager.CanPerformWorkflowStep<IPlanAndTreatWorkflowStep>())
                {
                    _workflowManager.PerformWorkflowStep<IPlanAndTreatWorkflowStep>();
                    return true;
                }
                return false;
            }

            // From examination or media display, plan-and-treat takes precedence when it is
            // registered and performable; otherwise the output overview is tried.
            if (_workflowManager.ActiveWorkflowStep is ExaminationWorkflowStep ||
                _workflowManager.ActiveWorkflowStep is DisplayMediaWorkflowStep)
            {
                var treatmentPlanAndTreatStep = _workflowManager.TryRetrieveWorkflowStep<IPlanAndTreatWorkflowStep>();
                if (treatmentPlanAndTreatStep != null && _workflowManager.CanPerformWorkflowStep<IPlanAndTreatWorkflowStep>())
                {
                    _workflowManager.PerformWorkflowStep<IPlanAndTreatWorkflowStep>();
                    return true;
                }
                return TryPerformWorkflowStep<OutputOverviewWorkflowStep, Void>(null);
            }

            // Any other active step advances only when it is the registered plan-and-treat step
            // itself, which leads to the output overview; for example, an active
            // IndicationWorkflowStep gives false.
            var activeTreatmentPlanAndTreatStep = _workflowManager.TryRetrieveWorkflowStep<IPlanAndTreatWorkflowStep>();
            return activeTreatmentPlanAndTreatStep != null && activeTreatmentPlanAndTreatStep == _workflowManager.ActiveWorkflowStep &&
                   TryPerformWorkflowStep<OutputOverviewWorkflowStep, Void>(null);
        }

        /// <summary>
        /// Steps back along the fixed routes below. Only the output overview's target depends on
        /// history, taken from _backNavigationWorkflowStep. An unlisted step, or the overview with
        /// no recorded target, gives false.
        /// </summary>
        public bool Back()
        {
            if (_workflowManager.ActiveWorkflowStep is ExaminationWorkflowStep ||
                _workflowManager.ActiveWorkflowStep is DisplayMediaWorkflowStep) // When entering from media selection
            {
                return TryPerformWorkflowStep<MediaSelectionWorkflowStep, Void>(null);
            }
            else if (_workflowManager.ActiveWorkflowStep is MediaSelectionWorkflowStep ||
                     _workflowManager.ActiveWorkflowStep is DeviceSelectionWorkflowStep ||
                     _workflowManager.ActiveWorkflowStep is FmxContinueOrRetakeDeviceSelectionWorkflowStep) // When entering from new media or continue/retake
            {
                return TryPerformWorkflowStep<PatientSelectionWorkflowStep, PatientSelectionParameter>(null);
            }
            else if (_workflowManager.ActiveWorkflowStep is IndicationWorkflowStep) // When entering from indication
            {
                return TryPerformWorkflowStep<DeviceSelectionWorkflowStep, DeviceSelectionPayload>(null);
            }
            else if (_workflowManager.ActiveWorkflowStep is PatientSelectionWorkflowStep) // When entering from patient selection
            {
                return TryPerformWorkflowStep<HomeWorkflowStep, HomePayload>();
            }

            else if (_workflowManager.ActiveWorkflowStep is IPlanAndTreatWorkflowStep) // When entering from treatment dashboard
            {
                // Plan-and-treat returns to examination when possible, else to media selection.
                if (TryPerformWorkflowStep<ExaminationWorkflowStep>())
                {
                    return true;
                }
                return TryPerformWorkflowStep<MediaSelectionWorkflowStep>();
            }
            else if (_workflowManager.ActiveWorkflowStep is OutputOverviewWorkflowStep && _backNavigationWorkflowStep != null)
            {
                if (_backNavigationWorkflowStep is ExaminationWorkflowStep)
                {
                    if (_workflowManager.CanPerformWorkflowStep<ExaminationWorkflowStep>())
                    {
                        _workflowManager.PerformWorkflowStep<ExaminationWorkflowStep>();
                        return true;
                    }
                    return false;
                }
                else if (_backNavigationWorkflowStep is IPlanAndTreatWorkflowStep)
                {
                    if (_workflowManager.CanPerformWorkflowStep<IPlanAndTreatWorkflowStep>())
                    {
                        _workflowManager.PerformWorkflowStep<IPlanAndTreatWorkflowStep>();
                        return true;
                    }
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks with the payload and only then performs, so a refused step returns false instead
        /// of letting PerformWorkflowStep throw CannotPerformWorkflowStepException.
        /// </summary>
        private bool TryPerformWorkflowStep<TStep, TPayload>(TPayload payload) where TStep : IWorkflowStep<TPayload>
        {
            if (!_workflowManager.CanPerformWorkflowStep<TStep, TPayload>(payload))
            {
                return false;
            }

            _workflowManager.PerformWorkflowStep<TStep, TPayload>(payload);
            return true;
        }

        /// <summary>
        /// For payload-typed steps checked and performed without a payload, such as
        /// HomeWorkflowStep with HomePayload, through the manager's parameterless overloads.
        /// </summary>
        private bool TryPerformWorkflowStep<TStep, TPayload>() where TStep : IWorkflowStep<TPayload>
        {
            if (!_workflowManager.CanPerformWorkflowStep<TStep>())
            {
                return false;
            }

            _workflowManager.PerformWorkflowStep<TStep>();
            return true;
        }

        /// <summary>
        /// Same pattern for steps whose payload type is Void.
        /// </summary>
        private bool TryPerformWorkflowStep<TStep>() where TStep : IWorkflowStep<Void>
        {
            if (!_workflowManager.CanPerformWorkflowStep<TStep>())
            {
                return false;
            }

            _workflowManager.PerformWorkflowStep<TStep>();
            return true;
        }

        /// <summary>
        /// Runs on every change of active step. Examination or media display records the registered
        /// examination step, which is null if none is registered. Plan-and-treat records itself,
        /// the output overview keeps what was recorded, and any other step clears it. So Back from
        /// the overview works only when the overview was entered right after one of those steps.
        /// </summary>
        private void ActiveWorkflowChanged(ActiveWorkflowChangedEvent activeWorkflowChangedEvent)
        {
            if (activeWorkflowChangedEvent.ActiveWorkflowStep is DisplayMediaWorkflowStep || activeWorkflowChangedEvent.ActiveWorkflowStep is ExaminationWorkflowStep)
            {
                _backNavigationWorkflowStep = _workflowManager.TryRetrieveWorkflowStep<ExaminationWorkflowStep>();
            }
            else if(activeWorkflowChangedEvent.ActiveWorkflowStep is IPlanAndTreatWorkflowStep)
            {
                _backNavigationWorkflowStep = activeWorkflowChangedEvent.ActiveWorkflowStep;
            }
            else if (!(activeWorkflowChangedEvent.ActiveWorkflowStep is OutputOverviewWorkflowStep))
            {
                _backNavigationWorkflowStep = null;
            }
        }
    }
}
