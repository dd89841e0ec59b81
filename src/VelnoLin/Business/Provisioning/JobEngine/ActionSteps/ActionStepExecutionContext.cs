using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Business.Provisioning.JobEngine.ActionSteps
{
  /// <summary>
  /// An ActionStepExecutionContext is a wrapper for action step data that is provided to an action step prototype to create an action step.
  /// </summary>
  /// <typeparam name="TActionStepStateData">The type of action step state data to be handled.</typeparam>
  public class ActionStepExecutionContext<TActionStepStateData>
  {
    #region constructors ///////////////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Constructor for initializing and using this class.
    /// </summary>
    public ActionStepExecutionContext(ILogger logger, TActionStepStateData actionStepStateData)
    {
      // Both values are stored as given, with no null check. The generic state data may be a value
      // type or a reference type.
      Logger = logger;
      ActionStepStateData = actionStepStateData;
    }

    #endregion ///////////////////////////////////////////////////////////////////////////////////////////////////////

    #region public properties ///////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Logger.
    /// </summary>
    public ILogger Logger { get; }

    /// <summary>
    /// Action step state data (generically typed).
    /// </summary>
    public TActionStepStateData ActionStepStateData { get; }

    #endregion ///////////////////////////////////////////////////////////////////////////////////////////////////////
  }
}
