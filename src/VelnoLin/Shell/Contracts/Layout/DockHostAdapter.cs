/*
 * Connects a region to a dock host control. The adapter mirrors the region's Views into the host's
 * Items as DockModel wrappers in the same order and registers FrameworkElement hosts with the
 * mapping manager. The regions it creates are all-active and sort their views by the
 * ViewSortHintAttribute on each view's type. Each region also gets a
 * DockAbleRegionActivationBehavior bound to the same host, which handles show, hide and lock
 * events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using VelnoLin.Tools.Extensions.Events.Contracts;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism.Regions;

namespace VelnoLin.Shell.Contracts.Layout
{
    public class DockHostAdapter : RegionAdapterBase<IDockHost>, IDockHostAdapter
    {
        private readonly IRegionMappingManager _regionMappingManager;

        #region Constructors (1) 

        public DockHostAdapter(IRegionBehaviorFactory regionBehaviorFactory, IFenterixEventAggregator eventAggregator, IRegionMappingManager regionMappingManager)
            : base(regionBehaviorFactory)
        {
            EventAggregator = eventAggregator;
            _regionMappingManager = regionMappingManager;
        }

        #endregion Constructors 

        #region Properties (1) 

        private IFenterixEventAggregator EventAggregator { get; set; }

        #endregion Properties 

        #region Methods (7) 

        // Public Methods (1) 

        public int DefaultSortComparison(object x, object y)
        {
            // Sort order: null sorts first, then views whose type has no ViewSortHintAttribute,
            // then hinted views by ordinal hint comparison. For example, hint "A" sorts before
            // "a", and "10" sorts before "9" because '1' is less than '9'.
            if (x == null)
            {
                return y == null ? 0 : -1;
            }

            if (y == null)
            {
                return 1;
            }

            Type xType = x.GetType();
            Type yType = y.GetType();

            // Because the inherit flag is true, a hint declared on a base class also applies to
            // derived view types. The lookup uses this namespace's ViewSortHintAttribute, not
            // Prism's.
            ViewSortHintAttribute xViewSortHintAttribute =
                xType.GetCustomAttributes(typeof (ViewSortHintAttribute), true).FirstOrDefault() as
                    ViewSortHintAttribute;
            ViewSortHintAttribute yViewSortHintAttribute =
                yType.GetCustomAttributes(typeof (ViewSortHintAttribute), true).FirstOrDefault() as
                    ViewSortHintAttribute;

            return ViewSortHintAttributeComparison(xViewSortHintAttribute, yViewSortHintAttribute);
        }

        // Protected Methods (2) 

        protected override void Adapt(IRegion region, IDockHost regionTarget)
        {
            if (region == null || regionTarget == null)
            {
                return;
            }

            // The lambdas capture regionTarget, so each region's changes reach its own host.
            region.Views.CollectionChanged +=
                (sender, args) => HandleViewsChanged(regionTarget, sender as IViewsCollection, args);
            region.ActiveViews.CollectionChanged +=
                (sender, args) => HandleActiveViewsChanged(regionTarget, sender as IViewsCollection, args);

            var frameworkElement = regionTarget as FrameworkElement;
            // Only hosts that are FrameworkElements are registered with the mapping manager; other
            // hosts are still adapted.
            if (frameworkElement != null)
            {
                _regionMappingManager.Register(region, frameworkElement);
            }
        }

        protected override IRegion CreateRegion()
        {
            // The region keeps its views in DefaultSortComparison order, and HandleViewsChanged
            // copies that order into the host's Items.
            return new AllActiveRegion
            {
                SortComparison = DefaultSortComparison
            };
        }

        protected override void AttachBehaviors(IRegion region, IDockHost regionTarget)
        {
            // This override does not call the base method, so this is the only behavior it
            // attaches. HostControl is set before the behavior is added so the handlers can reach
            // the host from the first event.
            var behavior = new DockAbleRegionActivationBehavior(EventAggregator)
            {
                HostControl = regionTarget as DependencyObject
            };
            region.Behaviors.Add("DockAbleRegionActivationBehavior", behavior);
        }

        #endregion Methods 

        #region Util

        private static int ViewSortHintAttributeComparison(ViewSortHintAttribute x, ViewSortHintAttribute y)
        {
            if (x == null)
            {
                return y == null ? 0 : -1;
            }

            if (y == null)
            {
                return 1;
            }

            return String.Compare(x.Hint, y.Hint, StringComparison.Ordinal);
        }

        private void HandleViewsChanged(IDockHost sender, IViewsCollection collection,
            NotifyCollectionChangedEventArgs args)
        {
            // Items that are not IDockAbleViewCharacteristics are filtered out, and missing item
            // lists become empty ones, so the loops below never see null.
            var oldViewDescriptions = args.OldItems == null
                ? new List<IDockAbleViewCharacteristics>()
                : args.OldItems.OfType<IDockAbleViewCharacteristics>();

            var newViewDescriptions = args.NewItems == null
                ? new List<IDockAbleViewCharacteristics>()
                : args.NewItems.OfType<IDockAbleViewCharacteristics>();

            // Replace and Move actions fall through the switch and leave Items as they were.
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                    // Removes the first dock model wrapping each removed view; views without a
                    // model are skipped.
                    foreach (var oldViewDescription in oldViewDescriptions)
                    {
                        var model = sender.Items.FirstOrDefault(item => item.View == oldViewDescription);
                        if (model != null)
                        {
                            sender.Items.Remove(model);
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Reset:
                    // Add and Reset rebuild the whole item list against the region's current views
                    // instead of applying only the reported change. If Items is not an
                    // ObservableCollection, the host is left unchanged.
                    var viewDescriptions = collection.OfType<IDockAbleViewCharacteristics>().ToArray();
                    var collections = sender.Items as ObservableCollection<IDockModel>;
                    if (collections == null)
                    {
                        return;
                    }

                    // Each pass makes position viewIndex hold its view. Example: views [A,B,C] and
                    // items [B,A]. A moves from 1 to 0, giving [A,B]; B already sits at 1; C is
                    // missing and is inserted at 2, giving [A,B,C].
                    for (var viewIndex = 0; viewIndex < viewDescriptions.Length; viewIndex++)
                    {
                        var viewDescription = viewDescriptions[viewIndex];

                        if (collections
                            .Any(dockModel => dockModel.View == viewDescription))
                        {
                            // When several models wrap the same view, Last moves the latest one.
                            // Moving only forward is enough because the earlier slots already hold
                            // their views.
                            var dockModel = collections.Last(_ => _.View == viewDescription);
                            var actualIndex = collections.IndexOf(dockModel);

                            if (actualIndex > viewIndex)
                            {
                                collections.Move(actualIndex, viewIndex);
                            }
                        }
                        else
                        {
                            collections.Insert(viewIndex, new DockModel(viewDescription));
                        }
                    }

                    // Models left beyond the view count wrap views that are no longer in the
                    // region, and they are removed from the end backwards. For example, items
                    // [A,X] against views [A] lose X.
                    for (var viewIndex = collections.Count - 1; viewIndex >= viewDescriptions.Length; viewIndex--)
                    {
                        collections.RemoveAt(viewIndex);
                    }
                    break;
            }
        }

        private void HandleActiveViewsChanged(IDockHost sender, IViewsCollection collection,
            NotifyCollectionChangedEventArgs args)
        {
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    break;

                case NotifyCollectionChangedAction.Remove:
                    break;

                case NotifyCollectionChangedAction.Replace:
                    break;

                case NotifyCollectionChangedAction.Move:
                    break;

                case NotifyCollectionChangedAction.Reset:
                    break;
            }
        }

        #endregion
    }
}
