/*
 * Keeps two observable collections in step in both directions: one holds odontogram models and one
 * holds anatomic regions. The helper holds both collections only through weak references and
 * subscribes to their CollectionChanged events through CollectionChangedEventManager. Each event
 * is marshalled through the UI dispatcher context to an Update method, which applies the same Add,
 * Remove or Reset to the other collection. A shared flag blocks the echo event that the mirrored
 * edit raises. Call StartSync to begin mirroring and StopSync to end it.
 */
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Fundamentals.UI.Controls.Odontogram.Model;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace VelnoLin.Business.Model.AnatomicRegion
{
    public class OdontogramHelper
    {
        /// <summary>
        /// Weak, so this helper does not keep the collection alive; every public and update method
        /// does nothing once either target has been collected.
        /// </summary>
        private WeakReference<ObservableCollection<IAnatomicRegion>> _anatomicRegions;
        /// <summary>
        /// Reentrancy guard shared by both Update methods, so one edit is not mirrored back and
        /// forth.
        /// </summary>
        private bool _isCollectionSynchronizing;
        private WeakReference<ObservableCollection<OdontogramAnatomicRegion>> _odontogramModels;
        /// <summary>
        /// All mirrored edits run through this context's Invoke, so collection changes are applied
        /// on the UI dispatcher.
        /// </summary>
        private readonly IUIDispatcherContext _dispatcherContext;

        /// <summary>
        /// Stores references only; mirroring does not begin until StartSync is called.
        /// </summary>
        public OdontogramHelper(ObservableCollection<OdontogramAnatomicRegion> odontogramModels, ObservableCollection<IAnatomicRegion> anatomicRegions, IUIDispatcherContext dispatcherContext)
        {
            _odontogramModels = new WeakReference<ObservableCollection<OdontogramAnatomicRegion>>(odontogramModels);
            _anatomicRegions = new WeakReference<ObservableCollection<IAnatomicRegion>>(anatomicRegions);
            _dispatcherContext = dispatcherContext;
        }

        public void StartSync()
        {
            if (_odontogramModels != null && _anatomicRegions != null
                && _odontogramModels.TryGetTarget(out var odontogramModels)
                && _anatomicRegions.TryGetTarget(out var anatomicRegions))
            {
                // Removing before adding makes repeated StartSync calls idempotent instead of
                // attaching the handler twice.
                CollectionChangedEventManager.RemoveHandler(odontogramModels, OdontogramModelsCollectionChanged);
                CollectionChangedEventManager.AddHandler(odontogramModels, OdontogramModelsCollectionChanged);
                CollectionChangedEventManager.RemoveHandler(anatomicRegions, AnatomicRegionsCollectionChanged);
                CollectionChangedEventManager.AddHandler(anatomicRegions, AnatomicRegionsCollectionChanged);
            }
        }

        public void StopSync()
        {
            if (_odontogramModels != null && _anatomicRegions != null
                && _odontogramModels.TryGetTarget(out var odontogramModels)
                && _anatomicRegions.TryGetTarget(out var anatomicRegions))
            {
                // Detaches both handlers, which only happens while both collections are still
                // alive; otherwise the weak event manager keeps whatever subscriptions remain.
                CollectionChangedEventManager.RemoveHandler(odontogramModels, OdontogramModelsCollectionChanged);
                CollectionChangedEventManager.RemoveHandler(anatomicRegions, AnatomicRegionsCollectionChanged);
            }
        }

        /// <summary>
        /// Forces a full rebuild of the opposite collection from the one passed in, by feeding a
        /// synthetic Reset through the normal handler. For example, passing the anatomic regions
        /// collection clears the odontogram models and recreates one model per AnatomicRegion.
        /// </summary>
        public void RaiseNotifyCollectionChangedActionResetOn(object collection)
        {
            if (_odontogramModels != null && _anatomicRegions != null
                && _odontogramModels.TryGetTarget(out var odontogramModels)
                && _anatomicRegions.TryGetTarget(out var anatomicRegions))
            {
                // This is a reference comparison, so an object that is not one of the two tracked
                // collections triggers nothing.
                if (collection == anatomicRegions)
                {
                    AnatomicRegionsCollectionChanged(anatomicRegions, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }

                if (collection == odontogramModels)
                {
                    OdontogramModelsCollectionChanged(odontogramModels, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
            }
        }

        /// <summary>
        /// Mirrors a change in the anatomic regions collection onto the odontogram models by
        /// position, so both lists must share the same index order for Add and Remove to line up.
        /// </summary>
        private void UpdateAnatomicRegions(NotifyCollectionChangedEventArgs e)
        {
            if (_odontogramModels != null && _odontogramModels.TryGetTarget(out var odontogramModels))
            {
                if (_anatomicRegions != null && _anatomicRegions.TryGetTarget(out var anatomicRegions))
                {
                    if (_isCollectionSynchronizing == false)
                    {
                        // Set before editing odontogramModels, so the CollectionChanged that edit
                        // raises finds the flag set if it reaches UpdateOdontogramModels now. The
                        // finally below clears it even if an insert throws.
                        _isCollectionSynchronizing = true;
                        try
                        {
                            switch (e.Action)
                            {
                                case NotifyCollectionChangedAction.Add:
                                    int addedItem = 0;
                                    while (addedItem < e.NewItems.Count)
                                    {
                                        // Only concrete AnatomicRegion items get a model. Other
                                        // IAnatomicRegion implementations are skipped, and then
                                        // the two lists stop matching by index.
                                        if (e.NewItems[addedItem] is AnatomicRegion item)
                                        {
                                            // Every new item goes in at the same NewStartingIndex
                                            // instead of at increasing offsets.
                                            odontogramModels.Insert(e.NewStartingIndex, new OdontogramModel(item, (OdontogramAnatomicRegionName)item.LogicalName, item.LocalizedToothNumber));
                                        }

                                        addedItem++;
                                    }
                                    break;
                                case NotifyCollectionChangedAction.Remove:
                                    int removedItem = 0;
                                    while (removedItem < e.OldItems.Count)
                                    {
                                        // Each removed item takes out the element at
                                        // OldStartingIndex again, because later elements shift
                                        // down. For example, removing 2 items from index 3 calls
                                        // RemoveAt(3) twice, and the bounds check stops it once
                                        // the list is shorter than 4.
                                        if (e.OldStartingIndex >= 0 && e.OldStartingIndex < odontogramModels.Count)
                                        {
                                            odontogramModels.RemoveAt(e.OldStartingIndex);
                                        }

                                        removedItem++;
                                    }
                                    break;
                                // Replace and Move are not mirrored, so after either one the
                                // collections can differ until a Reset.
                                case NotifyCollectionChangedAction.Replace:
                                case NotifyCollectionChangedAction.Move:
                                    break;
                                case NotifyCollectionChangedAction.Reset:
                                    odontogramModels.Clear();
                                    // The rebuild uses the whole current source, so it corrects
                                    // any earlier drift; non-AnatomicRegion entries are again left
                                    // out.
                                    foreach (var item in anatomicRegions.OfType<AnatomicRegion>())
                                    {
                                        odontogramModels.Add(new OdontogramModel(item, (OdontogramAnatomicRegionName)item.LogicalName, item.LocalizedToothNumber));
                                    }
                                    break;
                            }
                        }
                        finally
                        {
                            _isCollectionSynchronizing = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handler registered through the weak event manager; it only forwards the event arguments
        /// to the dispatcher.
        /// </summary>
        private void AnatomicRegionsCollectionChanged(object sender,
            NotifyCollectionChangedEventArgs e)
        {
            _dispatcherContext.Invoke(() => UpdateAnatomicRegions(e));
        }

        /// <summary>
        /// The reverse direction: mirrors changes in the odontogram models onto the anatomic
        /// regions, reusing each model's AnatomicRegion rather than creating new objects.
        /// </summary>
        private void UpdateOdontogramModels(NotifyCollectionChangedEventArgs e)
        {
            if (_odontogramModels != null && _odontogramModels.TryGetTarget(out var odontogramModels))
            {
                if (_anatomicRegions != null && _anatomicRegions.TryGetTarget(out var anatomicRegions))
                {
                    if (_isCollectionSynchronizing == false)
                    {
                        _isCollectionSynchronizing = true;
                        try
                        {
                            switch (e.Action)
                            {
                                case NotifyCollectionChangedAction.Add:
                                    int addedItem = 0;
                                    while (addedItem < e.NewItems.Count)
                                    {
                                        if (e.NewItems[addedItem] is OdontogramModel model)
                                        {
                                            // Items that are not OdontogramModel are skipped,
                                            // which leaves the anatomic regions without an entry
                                            // for them.
                                            anatomicRegions.Insert(e.NewStartingIndex, model.AnatomicRegion);
                                        }

                                        addedItem++;
                                    }
                                    break;
                                case NotifyCollectionChangedAction.Remove:
                                    int removedItem = 0;
                                    while (removedItem < e.OldItems.Count)
                                    {
                                        // Same index-based removal as the other direction,
                                        // repeated OldItems.Count times at OldStartingIndex and
                                        // bounded by the current count.
                                        if (e.OldStartingIndex >= 0 && e.OldStartingIndex < anatomicRegions.Count)
                                        {
                                            anatomicRegions.RemoveAt(e.OldStartingIndex);
                                        }

                                        removedItem++;
                                    }
                                    break;
                                case NotifyCollectionChangedAction.Replace:
                                case NotifyCollectionChangedAction.Move:
                                    break;
                                case NotifyCollectionChangedAction.Reset:
                                    // Clears and refills from the models in order, so the region
                                    // list ends up matching the model list index for index.
                                    anatomicRegions.Clear();
                                    foreach (var item in odontogramModels.OfType<OdontogramModel>())
                                    {
                                        anatomicRegions.Add(item.AnatomicRegion);
                                    }
                                    break;
                            }
                        }
                        finally
                        {
                            _isCollectionSynchronizing = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counterpart of AnatomicRegionsCollectionChanged for the odontogram models collection.
        /// </summary>
        private void OdontogramModelsCollectionChanged(object sender,
            NotifyCollectionChangedEventArgs e)
        {
            _dispatcherContext.Invoke(() => UpdateOdontogramModels(e));
        }
    }
}
