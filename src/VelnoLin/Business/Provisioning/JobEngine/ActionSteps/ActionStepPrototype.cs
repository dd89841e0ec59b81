using System;

namespace VelnoLin.Business.Provisioning.JobEngine.ActionSteps
{
  /// <summary>
  /// An action step prototype is a blueprint for creating actions steps.
  /// An action step has all the information needed to be executed by a job's execution engine.
  /// </summary>
  public class ActionStepPrototype<TActionStepExecutionContext>
  {
    #region constructors ///////////////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Instances are created only inside this assembly, normally through
    /// ActionStepRegistrar.Register. That path fills in every property.
    /// </summary>
    internal ActionStepPrototype()
    {
    }

    #endregion ///////////////////////////////////////////////////////////////////////////////////////////////////////

    #region public properties ///////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Descriptor for an action step for implementing applications.
    /// </summary>
    public JobStepDescriptor Descriptor
    {
      // Properties are settable, so a prototype obtained from the registrar can be changed after
      // registration. The change then affects every step built from it later.
      get => _descriptor;
      set => _descriptor = value;
    }

    /// <summary>
    /// Messages for an action step for implementing applications.
    /// </summary>
    public JobStepMessages Messages
    {
      get => _messages;
      set => _messages = value;
    }

    /// <summary>
    /// Factory for the action step logic given generically typed state data.
    /// </summary>
    public Func<TActionStepExecutionContext, IActionStep> ActionStepFactory
    {
      get => _actionStepFactory;
      set => _actionStepFactory = value;
    }

    /// <summary>
    /// Factory for the action request logic given the action step state data.
    /// </summary>
    public Func<TActionStepExecutionContext, Func<IActionRequest>> AcquireRequest
    {
      // This is a two-stage factory: context first, then a Func that produces the request on
      // demand.
      get => _acquireRequest;
      set => _acquireRequest = value;
    }

    #endregion ///////////////////////////////////////////////////////////////////////////////////////////////////////

    #region public methods /////////////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Gets an immutable descriptor comprising all relevant information about the action step referenced by an action step prototype.
    /// </summary>
    public JobStepUIDescriptor GetUIDescriptor()
    {
      // The UI descriptor is built from the current Descriptor and Messages each time. It reflects
      // their values at the moment of the call.
      return new JobStepUIDescriptor(Descriptor, Messages);
    }

    #endregion ///////////////////////////////////////////////////////////////////////////////////////////////////////

    #region private members ////////////////////////////////////////////////////////////////////////////////////////////

    private JobStepDescriptor _descriptor;
    private JobStepMessages _messages;
    private Func<TActionStepExecutionContext, IActionStep> _actionStepFactory;
    private Func<TActionStepExecutionContext, Func<IActionRequest>> _acquireRequest;

    #endregion ///////////////////////////////////////////////////////////////////////////////////////////////////////
  }
}
