namespace VelnoLin.Shell.Layout
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using Microsoft.Practices.Prism.Regions;
    using VelnoLin.Shell.Contracts.Layout;

    /// <summary>
    /// FenterixSelectorRegionAdapter Class: a selector lists the views of its region; selecting a view activates
    /// it, and a view activated in the region becomes the selected one.
    /// </summary>
    public partial class FenterixSelectorRegionAdapter : RegionAdapterBase<Selector>
    {
        private readonly IRegionMappingManager _regionMappingManager;

        public FenterixSelectorRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory, IRegionMappingManager regionMappingManager)
            : base(regionBehaviorFactory)
        {
            _regionMappingManager = regionMappingManager;
        }

        /// <summary>
        /// Adapt - as for an items control, the items source becomes the region's views; the selection and the
        /// active views are kept in step.
        /// </summary>
        protected override void Adapt(IRegion region, Selector regionTarget)
        {
            if (region == null)
            {
                throw new ArgumentNullException("region");
            }

            if (regionTarget == null)
            {
                throw new ArgumentNullException("regionTarget");
            }

            if (regionTarget.ItemsSource != null || BindingOperations.GetBinding(regionTarget, ItemsControl.ItemsSourceProperty) != null)
            {
                throw new InvalidOperationException("Invalid - items source is already set.");
            }

            // move initial content (added in XAML) into the region
            if (regionTarget.Items.Count > 0)
            {
                foreach (var item in (IEnumerable)regionTarget.Items)
                {
                    region.Add(item);
                }

                regionTarget.Items.Clear();
            }

            regionTarget.ItemsSource = region.Views;

            regionTarget.SelectionChanged += (sender, e) =>
            {
                foreach (var item in e.AddedItems)
                {
                    if (region.Views.Contains(item))
                    {
                        region.Activate(item);
                    }
                }
            };

            region.ActiveViews.CollectionChanged += (sender, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    regionTarget.SelectedItem = e.NewItems[0];
                }
            };

            this._regionMappingManager.Register(region, regionTarget);
        }

        /// <summary>
        /// CreateRegion
        /// </summary>
        /// <returns>IRegion</returns>
        protected override IRegion CreateRegion()
        {
            return new Region();
        }
    }
}
