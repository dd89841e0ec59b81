/*
 * Factory with one method returning an asynchronous transition step.
 */
namespace VelnoLin.Business.Provisioning.JobEngine.TransitionSteps
{
  public interface IAsyncTransitionStepFactory
  {
    AsyncTransitionStep Create();
  }
}
