namespace VelnoLin.Shell.Layout
{
    using System;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows.Controls;
    using System.Windows.Data;
    using Microsoft.Practices.Prism.Regions;
    using VelnoLin.Shell.Contracts.Layout;

    /// <summary>
    /// FenterixContentControlRegionAdapter Class: a content control shows the active view of its region, in which
    /// one view at a time is active.
    /// </summary>
    public partial class FenterixContentControlRegionAdapter : RegionAdapterBase<ContentControl>
    {
        private readonly IRegionMappingManager _regionMappingManager;

        public FenterixContentControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory, IRegionMappingManager regionMappingManager)
            : base(regionBehaviorFactory)
        {
            _regionMappingManager = regionMappingManager;
        }

        /// <summary>
        /// Adapt - the content of the control follows the active view of the region; a view added while no view is
        /// active becomes active.
        /// </summary>
        protected override void Adapt(IRegion region, ContentControl regionTarget)
        {
            if (region == null)
            {
                throw new ArgumentNullException("region");
            }

            if (regionTarget == null)
            {
                throw new ArgumentNullException("regionTarget");
            }

            // A content that is set or bound would be replaced by the region's views.
            if (regionTarget.Content != null || BindingOperations.GetBinding(regionTarget, ContentControl.ContentProperty) != null)
            {
                throw new InvalidOperationException("Invalid - content is already set.");
            }

            region.ActiveViews.CollectionChanged += (sender, e) => regionTarget.Content = region.ActiveViews.FirstOrDefault();

            region.Views.CollectionChanged += (sender, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add && !region.ActiveViews.Any())
                {
                    region.Activate(e.NewItems[0]);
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
            return new SingleActiveRegion();
        }
    }
}
