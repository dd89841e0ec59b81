using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Business.Provisioning.JobEngine.ActionSteps
{
  /// <summary>
  /// ActionStepRegistrar provides access to registration and retrieval capabilities for action step prototypes.
  /// </summary>
  public class ActionStepRegistrar<TActionStepExecutionContext>
  {
    #region constructors ///////////////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Constructor for initializing and using this class.
    /// </summary>
    public ActionStepRegistrar()
    {
      // Insertion order is tracked by integer keys in a SortedList. Registration appends index 0,
      // 1, 2 and so on, and nothing removes entries, so keys always equal list positions
      // 0..Count-1.
      _actionStepPrototypes = new SortedList<int, ActionStepPrototype<TActionStepExecutionContext>>();
    }

    /// <summary>
    /// Registers the provided action step so it is included in any process invocation. Execution occurs in the order that action steps were registered.
    /// </summary>
    /// <exception cref="ArgumentNullException"/>
    /// <exception cref="ArgumentOutOfRangeException"/>
    public ActionStepRegistrar<TActionStepExecutionContext> Register(string key,
                                                                     string name,
                                                                     JobStepMessages messages,
                                                                     Func<TActionStepExecutionContext, IActionStep> actionStepFactory,
                                                                     Func<TActionStepExecutionContext, Func<IActionRequest>> acquireRequest)
    {
      // AcquireRequest is not asserted here, so it may be stored as null.
      Assertion.NotNullOrWhiteSpace(key, () => key);
      Assertion.NotNullOrWhiteSpace(name, () => name);
      Assertion.NotNull(messages, () => messages);
      Assertion.NotNull(actionStepFactory, () => actionStepFactory);

      // Prototype keys are not checked for uniqueness. With duplicate keys, lookups by key always
      // resolve to the earliest registration.
      ActionStepPrototype<TActionStepExecutionContext> actionStep = new ActionStepPrototype<TActionStepExecutionContext>
      {
        Descriptor = new JobStepDescriptor(key, name),
        Messages = messages,
        ActionStepFactory = actionStepFactory,
        AcquireRequest = acquireRequest
      };

      // The new prototype always goes last, so execution order matches registration order.
      _actionStepPrototypes.Add(GetNextIndex(), actionStep);
      return this;
    }

    /// <summary>
    /// Gets the collection of action step prototypes in the order in which they were added to the action step registrar.
    /// </summary>
    public IReadOnlyCollection<ActionStepPrototype<TActionStepExecutionContext>> ActionStepPrototypes => _actionStepPrototypes.Values.ToList();

    /// <summary>
    /// Gets a previously registered action step by its key.
    /// Throws an exception when an action step has not been registered.
    /// </summary>
    /// <exception cref="ArgumentNullException"/>
    /// <exception cref="ArgumentOutOfRangeException"/>
    public ActionStepPrototype<TActionStepExecutionContext> Get(string key)
    {
      KeyValuePair<int, ActionStepPrototype<TActionStepExecutionContext>> actionStepPrototype = FindItem(key);
      return actionStepPrototype.Value;
    }

    /// <summary>
    /// Get the first action step's prototype.
    /// </summary>
    public ActionStepPrototype<TActionStepExecutionContext> GetFirst()
    {
      // An empty registrar yields null rather than throwing.
      return _actionStepPrototypes.Count == 0
        ? null
        : _actionStepPrototypes.First().Value;
    }

    /// <summary>
    /// Get the next action step's prototype.
    /// </summary>
    public ActionStepPrototype<TActionStepExecutionContext> GetNext(string currentKey)
    {
      // Only an empty registrar returns null without looking up the key. Otherwise an unknown key
      // throws from FindItem.
      if (_actionStepPrototypes.Count == 0)
      {
        return null;
      }

      KeyValuePair<int, ActionStepPrototype<TActionStepExecutionContext>> currentNode = FindItem(currentKey);
      // This relies on keys being contiguous from 0. For example, with 3 steps the keys are 0, 1
      // and 2, so the step at key 2 is last and the step at key 1 is followed by the one at key 2.
      // The indexer takes a key, not a position.
      return currentNode.Key == _actionStepPrototypes.Count - 1 // the source is the last action step on the list?
        ? null
        : _actionStepPrototypes[currentNode.Key + 1];
    }

    /// <summary>
    /// Gets the previous action step's prototype.
    /// </summary>
    public ActionStepPrototype<TActionStepExecutionContext> GetPrevious(string currentKey)
    {
      if (_actionStepPrototypes.Count == 0)
      {
        return null;
      }

      KeyValuePair<int, ActionStepPrototype<TActionStepExecutionContext>> currentNode = FindItem(currentKey);
      // Key 0 is always the first registration, so it has no predecessor.
      return currentNode.Key == 0 // the source is the first action step on the list?
        ? null
        : _actionStepPrototypes[currentNode.Key - 1];
    }

    #endregion ///////////////////////////////////////////////////////////////////////////////////////////////////////

    #region private methods ////////////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// The next index is one more than the highest key. With keys 0, 1 and 2 this returns 3, and
    /// with no entries it returns 0.
    /// </summary>
    private int GetNextIndex()
    {
      return _actionStepPrototypes.Count == 0
        ? 0
        : _actionStepPrototypes.Keys[_actionStepPrototypes.Count - 1] + 1;
    }

    private KeyValuePair<int, ActionStepPrototype<TActionStepExecutionContext>> FindItem(string key)
    {
      // Whitespace-only or null keys are rejected before the search.
      Assertion.NotNullOrWhiteSpace(key, () => key);
      // This is a linear scan in index order with ordinal, case-sensitive matching. The first
      // prototype whose descriptor key matches wins.
      KeyValuePair<int, ActionStepPrototype<TActionStepExecutionContext>> actionStepPrototype = _actionStepPrototypes.FirstOrDefault(i => i.Value.Descriptor.Key == key);

      // Stored prototypes are never null, so a null Value means no match was found.
      if (actionStepPrototype.Value == null)
      {
        // An unknown key raises an invalid-operation exception here. This differs from
        // TransitionStepRegistrar.Get, which raises an invalid-argument exception.
        throw new FenterixInvalidOperationException($"Action step '{key}' is not registered.");
      }

      return actionStepPrototype;
    }

    #endregion ///////////////////////////////////////////////////////////////////////////////////////////////////////

    #region private members ////////////////////////////////////////////////////////////////////////////////////////////

    private readonly SortedList<int, ActionStepPrototype<TActionStepExecutionContext>> _actionStepPrototypes;

    #endregion ///////////////////////////////////////////////////////////////////////////////////////////////////////
  }
}
