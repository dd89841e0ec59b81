using System;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.JobEngine.TransitionSteps
{
  /// <summary>
  /// An async transition step wraps an implementation of ITransitionStep and guards action execution.
  /// </summary>
  /// <exception cref="ArgumentNullException"/>
  public class AsyncTransitionStep
  {
    #region constructors ///////////////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Descriptor, step and request factory are required. Both notification callbacks are left
    /// unchecked and may be null, so callers must test them before invoking.
    /// </summary>
    internal AsyncTransitionStep(JobStepDescriptor descriptor,
                                 ITransitionStep step,
                                 Func<ITransitionRequest> acquireRequest,
                                 Action<JobStepDescriptor> notifyWhenStarting,
                                 Action<JobStepDescriptor, IResponse<TransitionResponseData>> notifyWhenDone)
    {
      Assertion.NotNull(descriptor, () => descriptor);
      Assertion.NotNull(step, () => step);
      Assertion.NotNull(acquireRequest, () => acquireRequest);

      // All members are get-only and set once here, so an instance cannot be changed after it is
      // built.
      NotifyWhenDone = notifyWhenDone;
      NotifyWhenStarting = notifyWhenStarting;
      AcquireRequest = acquireRequest;
      Step = step;
      Descriptor = descriptor;
    }

    #endregion ///////////////////////////////////////////////////////////////////////////////////////////////////////

    #region public properties ///////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Descriptor for action step.
    /// </summary>
    public JobStepDescriptor Descriptor { get; }

    /// <summary>
    /// Implementation for action step logic.
    /// </summary>
    public ITransitionStep Step { get; }

    /// <summary>
    /// Factory for the transition step request.
    /// </summary>
    public Func<ITransitionRequest> AcquireRequest { get; }

    /// <summary>
    /// Notification for when the status of the step has changed to 'Starting'.
    /// </summary>
    public Action<JobStepDescriptor> NotifyWhenStarting { get; }

    /// <summary>
    /// Notification for when the status of the step has changed to 'Done'.
    /// </summary>
    public Action<JobStepDescriptor, IResponse<TransitionResponseData>> NotifyWhenDone { get; }

    #endregion ///////////////////////////////////////////////////////////////////////////////////////////////////////
  }
}
