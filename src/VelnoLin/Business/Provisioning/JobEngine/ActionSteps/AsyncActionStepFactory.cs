namespace VelnoLin.Business.Provisioning.JobEngine.ActionSteps
{
  /// <summary>
  /// An async action step factory is used to produce an action step from an action step prototype.
  /// </summary>
  public class AsyncActionStepFactory<TActionStepExecutionContext>
  {
    #region constructors ///////////////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Constructor for initializing and using this class.
    /// </summary>
    public AsyncActionStepFactory(TActionStepExecutionContext actionStepStateData)
    {
      // One execution context is captured here and shared by every step this factory creates.
      _executionContext = actionStepStateData;
    }

    #endregion ///////////////////////////////////////////////////////////////////////////////////////////////////////

    #region public properties ///////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Creates an action step from the provided action step prototype.
    /// </summary>
    public AsyncActionStep CreateAsyncActionStep(ActionStepPrototype<TActionStepExecutionContext> prototype)
    {
      // Both prototype factories run now, when the step is created, not when it executes.
      // AcquireRequest is called with the context and returns the request factory, and that
      // factory is handed to the step uninvoked. A null prototype, or a null AcquireRequest,
      // causes an exception at this point.
      return new AsyncActionStep(prototype.Descriptor, 
                                 prototype.ActionStepFactory(_executionContext),
                                 prototype.AcquireRequest(_executionContext));
    }

    #endregion ///////////////////////////////////////////////////////////////////////////////////////////////////////

    #region private members ////////////////////////////////////////////////////////////////////////////////////////////

    private TActionStepExecutionContext _executionContext;

    #endregion ///////////////////////////////////////////////////////////////////////////////////////////////////////
  }
}
