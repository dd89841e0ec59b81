using System;
using System.Collections.Generic;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.JobEngine.InfoProviders
{
  /// <summary>
  /// A job execution process info provider bundles notifications jobs (in general) or job steps (specifically) starting or ending.
  /// </summary>
  /// <exception cref="ArgumentNullException"/>
  public class JobExecutionProcessInfoProvider : IJobExecutionProcessInfoProvider
  {
    #region constructors ///////////////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Constructor for initializing and using this class.
    /// </summary>
    public JobExecutionProcessInfoProvider(Action<IEnumerable<string>> notifyWhenJobStarting,
                                           Action<Response> notifyWhenJobDone,
                                           Action<JobStepDescriptor> notifyWhenActionStepStarting,
                                           Action<JobStepDescriptor, Response> notifyWhenActionStepDone)
    {
      // None of the four callbacks is checked, so any of them may be null. Consumers must test a
      // callback before invoking it.
      NotifyWhenJobStarting = notifyWhenJobStarting;
      NotifyWhenJobDone = notifyWhenJobDone;
      NotifyWhenActionStepStarting = notifyWhenActionStepStarting;
      NotifyWhenActionStepDone = notifyWhenActionStepDone;
    }

    #endregion ///////////////////////////////////////////////////////////////////////////////////////////////////////

    #region IJobExecutionProcessInfoProvider implementation ////////////////////////////////////////////////////////////

    /// <summary>
    /// Notification for when a job is starting.
    /// </summary>
    public Action<IEnumerable<string>> NotifyWhenJobStarting { get; }

    /// <summary>
    /// Notification for when the status of a job has changed to 'Done'.
    /// </summary>
    public Action<Response> NotifyWhenJobDone { get; }

    /// <summary>
    /// Notification for when the status of a step has changed to 'Starting'.
    /// </summary>
    public Action<JobStepDescriptor> NotifyWhenActionStepStarting { get; }

    /// <summary>
    /// Notification for when the status of step has changed to 'Done'.
    /// </summary>
    public Action<JobStepDescriptor, Response> NotifyWhenActionStepDone { get; }

    #endregion ///////////////////////////////////////////////////////////////////////////////////////////////////////
  }
}
