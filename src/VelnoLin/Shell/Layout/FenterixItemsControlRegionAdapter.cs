namespace VelnoLin.Shell.Layout
{
    using System;
    using System.Collections;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using Microsoft.Practices.Prism.Regions;
    using VelnoLin.Shell.Contracts.Layout;

    /// <summary>
    /// FenterixItemsControlRegionAdapter Class
    /// </summary>
    public partial class FenterixItemsControlRegionAdapter : RegionAdapterBase<ItemsControl>
    {
        private readonly IRegionMappingManager _regionMappingManager;

        public FenterixItemsControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory, IRegionMappingManager regionMappingManager)
            : base(regionBehaviorFactory)
        {
            _regionMappingManager = regionMappingManager;
        }

        /// <summary>
        /// Adapt - rewires the prism RegionAdapterBase to allow for modifying
        /// the ItemsControl Control adapter rules, to collectivly adapt agnostically to any items
        /// control
        /// </summary>
        protected override void Adapt(IRegion region, ItemsControl regionTarget)
        {
            if (region == null)
            {
                throw new ArgumentNullException("region");
            }

            // check constraints on how items control source is found;
            if (regionTarget == null)
            {
                throw new ArgumentNullException("regionTarget");
            }

            // A binding counts as a set source even before it yields a value. Assigning
            // ItemsSource below would silently replace it.
            if (regionTarget.ItemsSource != null || BindingOperations.GetBinding(regionTarget, ItemsControl.ItemsSourceProperty) != null)
            {
                throw new InvalidOperationException("Invalid - items source is already set.");
            }

            // move initial content (added in XAML) into the region
            if (regionTarget.Items.Count > 0)
            {
                var enumerator = ((IEnumerable)regionTarget.Items).GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        var item = enumerator.Current;
                        region.Add(item);
                    }
                }
                finally
                {
                    var disposable = enumerator as IDisposable;
                    disposable?.Dispose();
                }

                // WPF throws if ItemsSource is set while Items still holds entries, so the list
                // must be emptied first. Clearing comes only after the loop so the enumerator is
                // not invalidated while it walks.
                regionTarget.Items.Clear();
            }

            // replace items control source with the IRegion.Views collection
            regionTarget.ItemsSource = region.Views;

            this._regionMappingManager.Register(region, regionTarget);
        }

        /// <summary>
        /// CreateRegion
        /// </summary>
        /// <returns>IRegion</returns>
        protected override IRegion CreateRegion()
        {
            // Every added view is active at once, since an items control shows all of them
            // together.
            return new AllActiveRegion();
        }
    }
}
