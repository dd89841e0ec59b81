/*
 * Runs registered actions when a specific property of an INotifyPropertyChanged object changes,
 * while holding the sources only through weak references. Attach records one entry per element,
 * property and action, and subscribes the shared handler to an element only the first time it
 * appears. OnPropertyChanged picks the entries matching the sender and property name and runs
 * their actions. Detach and DetachAll unsubscribe elements and drop their entries. Every access to
 * the entry list goes through LockWeakReferences, which serializes callers on one lock and keeps
 * the sources alive meanwhile.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.Weak;
using VelnoLin.Tools.Extensions.NotifyPropertyCanged.Contracts;

namespace VelnoLin.Tools.Extensions.NotifyPropertyCanged
{
  public class NotifyPropertyChangedListener : INotifyPropertyChangedListener
  {
    #region Data Members

    private readonly Object _lock;
    /// <summary>
    /// One entry per Attach call, so attaching the same property and action twice makes the action
    /// run twice per change.
    /// </summary>
    private readonly List<NotifyPropertyChangedInfo> _dataStore;
    /// <summary>
    /// The single delegate subscribed to every element; -= only matches because the same Handler
    /// instance is used for adding and removing.
    /// </summary>
    private readonly WeakEventHandler<PropertyChangedEventArgs> _timerElapsedHandler;

    #endregion Data Members

    #region Ctor

    public NotifyPropertyChangedListener()
    {
      _lock = new Object();
      _dataStore = new List<NotifyPropertyChangedInfo>();

      _timerElapsedHandler = new WeakEventHandler<PropertyChangedEventArgs>(OnPropertyChanged);
    }

    #endregion Ctor

    #region Public methods

    public void Attach<TProperty>(INotifyPropertyChanged element, System.Linq.Expressions.Expression<Func<TProperty>> propertyExpression, Action action)
    {
      Attach(propertyExpression.GetPropertyName(), action, element);
    }

    public void Attach<TOwner, TProperty>(TOwner element, System.Linq.Expressions.Expression<Func<TOwner, TProperty>> propertyExpression, Action action) where TOwner : INotifyPropertyChanged
    {
      Attach(propertyExpression.GetPropertyName(), action, element);
    }

    public void Detach(INotifyPropertyChanged element)
    {
      LockWeakReferences(() =>
      {
        if (element == null || !IsElementInDataStore(element))
          return;

        element.PropertyChanged -= _timerElapsedHandler.Handler;
        // ToList materializes the matches before removing from the list being queried; entries
        // whose source was collected are pruned in the same pass.
        _dataStore.Where(it => !it.Source.IsAlive || it.Source.Target == element).ToList().ForEach(Remove);
      });

    }

    public void DetachAll()
    {
      LockWeakReferences(() =>
      {
        // Distinct unsubscribes each live element once, even if it has many entries.
        _dataStore
          .Select(info => info.Source.Target)
          .Where(target => target != null)
          .Distinct()
          .ForEach(RemoveHandler);

        _dataStore.Clear();
      });

    }

    #endregion Public methods

    #region Private methods

    /// <summary>
    /// Pins all <see cref="INotifyPropertyChanged"/> instances while calling del and unpins them afterwards, even if del throws.
    /// </summary>
    private void LockWeakReferences(Action del)
    {
      lock (_lock)
      {
        // The copy is taken because del may add, remove or clear entries, and every pinned entry
        // must still be unpinned afterwards.
        var list = _dataStore.ToList();
        try
        {
          list.ForEach(it => it.Pin());
          del();
        }
        finally
        {
          list.ForEach(it => it.Unpin());
        }
      }
    }

    private static void ExecuteActions(IEnumerable<Action> actions)
    {
      if (actions == null) return;

      foreach (var action in actions)
      {
        // An exception from one action propagates and skips the remaining actions for this event.
        action();
      }
    }

    private void Attach(String propertyName, Action action, INotifyPropertyChanged element)
    {
      #region Assert

      Assertion.NotNull(action, () => action);
      Assertion.NotNull(element, () => element);
      Assertion.NotNullOrEmpty(propertyName, () => propertyName);
      #endregion Assert

      LockWeakReferences(() =>
      {
        // A tracked element already carries the handler; subscribing it again would run
        // OnPropertyChanged twice per event.
        if (IsElementInDataStore(element))
        {
          UpdateSubject(element, propertyName, action);
        }
        else
        {
          AddNewSubject(element, propertyName, action);
        }
      });
    }

    #endregion Private methods

    #region Eventhandler

    private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      var actions = new List<Action>();
      LockWeakReferences(() =>
      {
        // Only the lookup is done under the lock, and the actions run after it is released. Attach
        // rejects empty names, so an event with a null or empty PropertyName matches no entry.
        actions = _dataStore.Where(it => it.Source.Target == sender && it.PropertyName == e.PropertyName).Select(it => it.Handler).ToList();
      });

      ExecuteActions(actions);
    }

    #endregion Eventhandler

    #region Helper methods

    private void AddNewSubject(INotifyPropertyChanged subject, string propertyName, Action action)
    {
      _dataStore.Add(new NotifyPropertyChangedInfo(subject, propertyName, action));
      subject.PropertyChanged += _timerElapsedHandler.Handler;
    }

    private void UpdateSubject(INotifyPropertyChanged subject, string propertyName, Action action)
    {
      _dataStore.Add(new NotifyPropertyChangedInfo(subject, propertyName, action));
    }

    private bool IsElementInDataStore(INotifyPropertyChanged element)
    {
      return _dataStore.Any(it => it.Source.Target == element);
    }

    private void Remove(NotifyPropertyChangedInfo it)
    {
      _dataStore.Remove(it);
    }

    private void RemoveHandler(INotifyPropertyChanged target)
    {
      target.PropertyChanged -= _timerElapsedHandler.Handler;
    }

    #endregion Helper methods
  }
}
