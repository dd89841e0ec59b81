namespace VelnoLin.Shell.Layout
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using Microsoft.Practices.Prism.Regions;
    using VelnoLin.Shell.Contracts.Layout;
    using VelnoLin.Tools.Context;

    /// <summary>
    /// RegionMappingManager Class: keeps the regions that the region adapters register, each under the context
    /// category that its name gives (the Workspace region under each category of the work area), with the control
    /// that shows it.
    /// </summary>
    public class RegionMappingManager : IRegionMappingManager
    {
        private static readonly ContextCategory[] CoveringCategories = { ContextCategory.UiTopMostLayer, ContextCategory.UiModalLayer, ContextCategory.UiTransparentModalLayer };
        private static readonly ContextCategory[] ModalCategories = { ContextCategory.UiModalLayer, ContextCategory.UiTransparentModalLayer };

        private readonly object _sync = new object();
        private readonly Dictionary<ContextCategory, IRegionMapping> _mappings = new Dictionary<ContextCategory, IRegionMapping>();
        private readonly Dictionary<ContextCategory, IRegion> _regions = new Dictionary<ContextCategory, IRegion>();
        private readonly Dictionary<IRegion, FrameworkElement> _controls = new Dictionary<IRegion, FrameworkElement>();

        public void Register(IRegion region, FrameworkElement contentControl)
        {
            if (region == null)
            {
                throw new ArgumentNullException("region");
            }

            lock (_sync)
            {
                _controls[region] = contentControl;
                ContextCategory category;
                if (Enum.TryParse(region.Name, out category))
                {
                    // The work area's region holds the screens of every category of the work area.
                    foreach (var filed in category == ContextCategory.Workspace ? ContextCategories.WorkArea : new[] { category })
                    {
                        _regions[filed] = region;
                        _mappings[filed] = new RegionMapping { RegionName = region.Name };
                    }
                }
            }
        }

        public void Unregister(IRegion region, FrameworkElement contentControl)
        {
            lock (_sync)
            {
                FrameworkElement registered;
                if (region == null || !_controls.TryGetValue(region, out registered) || registered != contentControl)
                {
                    return;
                }

                _controls.Remove(region);
                foreach (var category in _regions.Where(pair => pair.Value == region).Select(pair => pair.Key).ToList())
                {
                    _regions.Remove(category);
                    _mappings.Remove(category);
                }
            }
        }

        public FrameworkElement GetRegionControl(IRegion region)
        {
            lock (_sync)
            {
                FrameworkElement control;
                return region != null && _controls.TryGetValue(region, out control) ? control : null;
            }
        }

        public FrameworkElement GetRegionControlForContext(ContextCategory contextCategory)
        {
            return GetRegionControl(GetRegion(contextCategory));
        }

        public Dictionary<ContextCategory, IRegionMapping> GetRegionMappings()
        {
            lock (_sync)
            {
                return new Dictionary<ContextCategory, IRegionMapping>(_mappings);
            }
        }

        /// <summary>
        /// Hides the interop elements of the views under a covering layer while that layer shows a view, and shows
        /// them again once it is empty.
        /// </summary>
        public void UpdateIInterOpViews(LayoutableView view, bool isUnregister = false)
        {
            List<IRegion> covering, covered;
            lock (_sync)
            {
                covering = _regions.Where(pair => CoveringCategories.Contains(pair.Key)).Select(pair => pair.Value).ToList();
                covered = _regions.Where(pair => !CoveringCategories.Contains(pair.Key)).Select(pair => pair.Value).Distinct().ToList();
            }

            object leaving = isUnregister && view != null ? view.View : null;
            bool isCovered = covering.Any(region => region.Views.Cast<object>().Any(v => v != leaving));
            foreach (var interopView in covered.SelectMany(region => region.Views.Cast<object>()).OfType<IInteropView>())
            {
                if (isCovered)
                {
                    interopView.HideInteropElements();
                }
                else
                {
                    interopView.ViewInteropElements();
                }
            }
        }

        public IRegion GetRegion(ContextCategory category)
        {
            lock (_sync)
            {
                IRegion region;
                return _regions.TryGetValue(category, out region) ? region : null;
            }
        }

        public bool HasModalContent
        {
            get
            {
                List<IRegion> modal;
                lock (_sync)
                {
                    modal = _regions.Where(pair => ModalCategories.Contains(pair.Key)).Select(pair => pair.Value).ToList();
                }

                return modal.Any(region => region.Views.Cast<object>().Any());
            }
        }
    }
}
