/*
 * Immutable answer to whether a command can run, together with a requery hint.
 */
namespace Evvovik.Api.Common.V1.Shell
{
  public class CanExecuteResult
  {
    /// <summary>
    /// The requery hint defaults to Never, so callers pass a RequeryTimeSpan only when the answer
    /// should be checked again.
    /// </summary>
    public CanExecuteResult(bool canExecute, RequeryTimeSpan requeryTimeSpan = RequeryTimeSpan.Never)
    {
      this.CanExecute = canExecute;
      this.RequeryTimeSpan = requeryTimeSpan;
    }

    public bool CanExecute { get; private set; }
    public RequeryTimeSpan RequeryTimeSpan { get; private set; }
  }
}
