/*
 * Turns a transition request into a typed transition response.
 */
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.JobEngine.TransitionSteps
{
  public interface ITransitionStep
  {
    IResponse<TransitionResponseData> Execute(ITransitionRequest request);
  }
}
