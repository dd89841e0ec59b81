/*
 * Builds an async transition step for a key, taking its request lazily through a delegate and
 * reporting start and completion through callbacks; also maps step descriptors to UI descriptors.
 */
using System;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.JobEngine.TransitionSteps
{
  public interface ITransitionStepProvider
  {
    AsyncTransitionStep ProvideTransitionStep(string key, Func<ITransitionRequest> acquireRequest,
      Action<JobStepDescriptor> notifyWhenStarting, Action<JobStepDescriptor, IResponse<TransitionResponseData>> notifyWhenDone);

    JobStepUIDescriptor ProvideTransitionStepUiDescriptorFor(JobStepDescriptor descriptor);
  }
}
