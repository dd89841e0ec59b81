using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Business.Provisioning.JobEngine.TransitionSteps
{
  /// <summary>
  /// TransitionStepRegistrar provides access to registration and retrieval capabilities for transition step prototypes.
  /// </summary>
  public class TransitionStepRegistrar
  {
    #region constructors ///////////////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Constructor for initializing and using this class.
    /// </summary>
    public TransitionStepRegistrar()
    {
      // Keys are compared ordinally and case-sensitively, because the dictionary uses the default
      // string comparer.
      _transitionStepPrototypes = new Dictionary<string, TransitionStepPrototypePart>();
    }

    /// <summary>
    /// Registers the provided transition step so it is included in any process invocation.
    /// </summary>
    /// <exception cref="ArgumentNullException"/>
    /// <exception cref="ArgumentOutOfRangeException"/>
    public TransitionStepRegistrar Register(string key,
                                            string name,
                                            JobStepMessages messages,
                                            Func<ITransitionStep> transitionStepFactory)
    {
      // Key and name must hold non-whitespace text. Messages and the factory must be non-null. The
      // checks run before anything is stored, so a rejected call leaves the registrar unchanged.
      Assertion.NotNullOrWhiteSpace(key, () => key);
      Assertion.NotNullOrWhiteSpace(name, () => name);
      Assertion.NotNull(messages, () => messages);
      Assertion.NotNull(transitionStepFactory, () => transitionStepFactory);

      TransitionStepPrototypePart transitionStepPrototype = new TransitionStepPrototypePart(new JobStepDescriptor(key, name),
                                                                                            messages,
                                                                                            transitionStepFactory);
      // Dictionary.Add throws ArgumentException when the key is already registered, so each key
      // can be registered only once and the first registration stays in place.
      _transitionStepPrototypes.Add(key, transitionStepPrototype);
      // Returning this lets registrations be chained.
      return this;
    }

    /// <summary>
    /// Gets a previously registered transition step by its key.
    /// Throws an exception when a transition step has not been registered.
    /// </summary>
    /// <exception cref="ArgumentNullException"/>
    /// <exception cref="ArgumentOutOfRangeException"/>
    public TransitionStepPrototypePart Get(string key)
    {
      Assertion.NotNullOrWhiteSpace(key, () => key);
      // This scans the entries with the same ordinal equality the dictionary uses. When no key
      // matches, FirstOrDefault returns a default pair whose Value is null.
      KeyValuePair<string, TransitionStepPrototypePart> transitionStepPrototypePart = _transitionStepPrototypes.FirstOrDefault(x => x.Key == key);

      // A missing key shows up as a null Value. Register never stores a null prototype, so null
      // here always means the key was not registered.
      if (transitionStepPrototypePart.Value == null)
      {
        throw new FenterixInvalidArgumentException(key);
      }
      return transitionStepPrototypePart.Value;
    }

    #endregion ///////////////////////////////////////////////////////////////////////////////////////////////////////

    #region private members ////////////////////////////////////////////////////////////////////////////////////////////

    private readonly Dictionary<string, TransitionStepPrototypePart> _transitionStepPrototypes;

    #endregion ///////////////////////////////////////////////////////////////////////////////////////////////////////
  }
}
