using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Weak;

namespace Evvovik.Sidexis.Business.Common.Tools
{
    /// <summary>
    /// Represents an object for synchronization management. Within the synchronization group the properties marked
    /// as "pending" will be synchronized to other group members when changed.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class PropertySynchronizer<T> : INotifyPropertyChanged where T : class, INotifyPropertyChanged
    {
        /// <summary>
        /// The actual synchronization group, containing all group members.
        /// </summary>
        private readonly ChangeActionList<T> _syncGroup;

        /// <summary>
        /// Contains the pending sync properties
        /// </summary>
        private readonly IDictionary<string, Tuple<PropertyInfo, Func<T, T, object, object, object, object>>>
            _syncProperties;

        /// <summary>
        /// A dictionary of all pending sync properties with each item being a property that maps to respective backup values from
        /// group members at the time the value is set.
        /// </summary>
        private readonly IDictionary<string, IDictionary<T, object>> _propertyValues;

        /// <summary>
        /// Assigned in the constructor but not read anywhere in this class.
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// A hash set of Tags that are in the process of setting attached properties to prevent possible infinite recursion.
        /// </summary>
        private readonly HashSet<T> _ignoredSenders;

        /// <summary>
        /// Tracks all paused properties.
        /// </summary>
        private readonly List<string> _pausedProperties;

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertySynchronizer{T}"/> class.
        /// </summary>
        public PropertySynchronizer(ILoggerService loggerService)
        {
            _logger = loggerService.GetLogger(GetType());
            // Any change to the group list raises PropertyChanged for SyncGroup on this
            // synchronizer.
            _syncGroup = new ChangeActionList<T>(() => PropertyChangedEventHandlerExtensions.RaisePropertyChanged(PropertyChanged, () => SyncGroup));
            _syncProperties = new Dictionary<string, Tuple<PropertyInfo, Func<T, T, object, object, object, object>>>();
            _propertyValues = new Dictionary<string, IDictionary<T, object>>();
            _ignoredSenders = new HashSet<T>();
            _pausedProperties = new List<string>();
        }

        /// <summary>
        /// Gets the sync group.
        /// </summary>
        public IEnumerable<T> SyncGroup { get { return _syncGroup; } }

        /// <summary>
        /// Pushes every registered sync property from the source to the rest of the group, as if
        /// each had just changed. A property whose value still matches its backup is skipped, so
        /// nothing happens for those.
        /// </summary>
        public void Synchronize(T source)
        {
            _syncProperties.ForEach(
                i => OnFramePropertyChanged(source, new PropertyChangedEventArgs(i.Value.Item1.Name)));
        }

        /// <summary>
        /// Default mapping: each destination simply takes the source's new value; the old values
        /// are ignored.
        /// </summary>
        public static TProperty DefaultMappingFunction<TProperty>(T src, T dst, TProperty oldSrcValue,
                                                                  TProperty newSrcValue, TProperty oldDestValue)
        {
            return newSrcValue;
        }

        /// <summary>
        /// Adds a sync property to the sync property list and saves a backup of the specified property watching
        /// each group member. Also accepts a mapping function that applies a value to group members when the source item's property has changed
        /// </summary>
        /// <typeparam name="TProperty">The type of the property.</typeparam>
        /// <param name="propertyLambda">The property lambda.</param>
        /// <param name="mappingFunction">The mapping function.</param>
        public void AddSyncProperty<TProperty>(Expression<Func<T, TProperty>> propertyLambda,
                                               Func<T, T, TProperty, TProperty, TProperty, TProperty> mappingFunction)
        {
            var pInfo = GetPropertyInfo(propertyLambda);
            Func<T, T, object, object, object, object> handler =
                (src, dst, oldSrcValue, newSrcValue, oldDestValue) => mappingFunction(
                    src, dst, (TProperty)oldSrcValue, (TProperty)newSrcValue, (TProperty)oldDestValue);

            // Keyed by property name, so adding the same name again replaces the mapping and
            // resets its backups.
            _syncProperties[pInfo.Name] = Tuple.Create(pInfo, handler);

            _propertyValues[pInfo.Name] = new Dictionary<T, object>();

            // Backups are taken for members already in the group so the first change has an old
            // value to compare against.
            foreach (var syncTag in _syncGroup)
                _propertyValues[pInfo.Name][syncTag] = pInfo.GetValue(syncTag);
        }

        public void AddSyncProperty<TProperty>(Expression<Func<T, TProperty>> propertyLambda)
        {
            AddSyncProperty(propertyLambda, DefaultMappingFunction);
        }

        /// <summary>
        /// Removes a previously set sync property and the associated property backup from the property sync list.
        /// </summary>
        /// <typeparam name="TProperty">The type of the property.</typeparam>
        /// <param name="propertyLambda">The property lambda.</param>
        public void RemoveSyncProperty<TProperty>(Expression<Func<T, TProperty>> propertyLambda)
        {
            var pInfo = GetPropertyInfo(propertyLambda);

            _syncProperties.Remove(pInfo.Name);
            _propertyValues.Remove(pInfo.Name);
        }

        /// <summary>
        /// Pauses or unpauses the synchronization of a sync properties.
        /// </summary>
        /// <typeparam name="TProperty">The type of the property.</typeparam>
        /// <param name="propertyLambda">The property lambda.</param>
        /// <param name="paused">If set to <c>true</c> the synchronization specified is paused if it already existed.</param>
        public void PauseSyncProperty<TProperty>(Expression<Func<T, TProperty>> propertyLambda, bool paused)
        {
            var pInfo = GetPropertyInfo(propertyLambda);

            if (paused)
                _pausedProperties.Add(pInfo.Name);
            else
            {
                _pausedProperties.Remove(pInfo.Name);

                // The backup is refreshed on unpause so that changes made while paused are not
                // later treated as pending changes. Unpausing a name never added throws
                // KeyNotFoundException.
                foreach (var tags in _syncGroup.ToList())
                    _propertyValues[pInfo.Name][tags] = pInfo.GetValue(tags);
            }
        }

        /// <summary>
        /// Adds a item to the synchronization group and registers for item property changed
        /// </summary>
        /// <param name="toSync">To item.</param>
        public void Add(T toSync)
        {
            // Null is silently ignored, while a duplicate throws.
            if (toSync == null)
                return;

            if (_syncGroup.Contains(toSync))
                throw new FenterixInvalidOperationException("Already contained in sync list: " + toSync);

            // A weak handler is used so the member's event does not keep this synchronizer alive;
            // the second delegate detaches it once the target is collected.
            toSync.PropertyChanged += new PropertyChangedEventHandler(
                WeakEventHandler<PropertySynchronizer<T>, PropertyChangedEventArgs>.Create(
                    OnFramePropertyChanged,
                    wh => toSync.PropertyChanged -= new PropertyChangedEventHandler(wh.Handler)).Handler);
            _syncGroup.Add(toSync);

            // Seeds a backup for every registered property so the first change from this member
            // can be compared.
            foreach (var syncedItem in _syncProperties)
                _propertyValues[syncedItem.Key][toSync] = syncedItem.Value.Item1.GetValue(toSync);
        }

        /// <summary>
        /// Removes a item from the sync group.
        /// </summary>
        /// <param name="toSync">To sync.</param>
        public void Remove(T toSync)
        {
            if (!_syncGroup.Contains(toSync))
                throw new FenterixInvalidOperationException("Not contained in sync list: " + toSync);

            // A fresh weak handler is created here to detach the one added in Add.
            toSync.PropertyChanged -= new PropertyChangedEventHandler(
                WeakEventHandler<PropertySynchronizer<T>, PropertyChangedEventArgs>.Create(OnFramePropertyChanged).Handler);

            _syncGroup.Remove(toSync);

            foreach (var syncedItem in _syncProperties)
                _propertyValues[syncedItem.Key].Remove(toSync);
        }

        /// <summary>
        /// Clears all group member changed handlers and removes them from the tag list
        /// </summary>
        public void Clear()
        {
            // ToList copies the group first, because Remove changes the collection while it is
            // being enumerated.
            foreach (var syncTag in SyncGroup.ToList())
                Remove(syncTag);
        }

        /// <summary>
        /// Gets the property info.
        /// </summary>
        /// <typeparam name="TSource">The type of the source.</typeparam>
        /// <typeparam name="TProperty">The type of the property.</typeparam>
        /// <param name="propertyLambda">The property lambda.</param>
        /// <returns></returns>
        private PropertyInfo GetPropertyInfo<TSource, TProperty>(Expression<Func<TSource, TProperty>> propertyLambda)
        {
            if (propertyLambda == null)
                throw new FenterixInvalidArgumentException(string.Format("Property Lambdaexpression is null."));

            // Only a direct member access such as x => x.Prop is accepted; a conversion or method
            // call in the body is rejected.
            var member = propertyLambda.Body as MemberExpression;
            if (member == null)
                throw new FenterixInvalidArgumentException(
                    string.Format("Expression '{0}' refers to a method, not a property.", propertyLambda));

            var propInfo = member.Member as PropertyInfo;
            if (propInfo == null)
                throw new FenterixInvalidArgumentException(
                    string.Format("Expression '{0}' refers to a field, not a property.", propertyLambda));

            return propInfo;
        }

        /// <summary>
        /// Called when the a group member item's property is changed and causes the synchronization of the property if
        /// <see cref="_syncProperties"/> contains the <paramref name="e"/>.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">A <see cref="PropertyChangedEventArgs"/> containing the event data.</param>
        private void OnFramePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var changedItem = sender as T; //item with changed property

            // Members currently being written by a sync pass are ignored, so their own change
            // events do not start a second, recursive pass.
            if (changedItem == null || _ignoredSenders.Contains(changedItem))
                return;

            List<T> otherSyncItems;

            Tuple<PropertyInfo, Func<T, T, object, object, object, object>> setSync;

            // A paused property is neither synchronized nor has its backup updated.
            if (_syncProperties.TryGetValue(e.PropertyName, out setSync) && !_pausedProperties.Contains(e.PropertyName))
            {
                var pInfo = setSync.Item1;

                // The backup must exist for this member; a member added to the group without going
                // through Add would throw here.
                var oldSrcValue = _propertyValues[pInfo.Name][changedItem];
                var newSrcValue = pInfo.GetValue(sender);
                // This compares object references, so boxed value types that are equal still count
                // as changed; the backup stops a pass only when the getter returns the same
                // instance.
                if (newSrcValue != oldSrcValue)
                {
                    // The backup is updated before the others are written, so any re-entrant event
                    // from the source sees the new value.
                    _propertyValues[pInfo.Name][changedItem] = newSrcValue; //update the field with new value

                    otherSyncItems = _syncGroup.Where(x => x != sender).ToList();

                    try
                    {
                        // Every destination is marked as ignored for the whole pass, which stops
                        // the changes from bouncing back and forth between members.
                        _ignoredSenders.AddRange(otherSyncItems);

                        otherSyncItems.ForEach(otherSyncItem =>
                        {
                            // Looked up on each member's runtime type by name and type, so members
                            // lacking the property are skipped.
                            var otherSyncProp = otherSyncItem.GetType().GetProperty(pInfo.Name, pInfo.PropertyType);

                            if (otherSyncProp != null)
                            {
                                var oldDstValue = otherSyncProp.GetValue(otherSyncItem);
                                var newDstVal = setSync.Item2(changedItem, otherSyncItem, oldSrcValue, newSrcValue,
                                                              oldDstValue);
                                if (newDstVal != oldDstValue)
                                {
                                    otherSyncProp.SetValue(otherSyncItem, newDstVal);

                                    //Update _propertyValues in case the value was not set to the newValue. Which could have 
                                    //happened if the property was already pending further changes
                                    var toSetValueOk = otherSyncProp.GetValue(otherSyncItem);

                                    // The value is read back from the member, because a setter may
                                    // coerce or reject the value; the backup then matches what the
                                    // member really holds.
                                    _propertyValues[pInfo.Name][otherSyncItem] = toSetValueOk;
                                }
                            }
                        });
                    }
                    finally
                    {
                        // Cleared in finally so a failing setter cannot leave members muted for
                        // later changes.
                        _ignoredSenders.Clear();
                    }
                }
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
