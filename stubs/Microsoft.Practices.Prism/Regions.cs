// Stand-in for Prism 4's regions (Microsoft.Practices.Prism.Regions and .Regions.Behaviors): regions that hold views,
// sort them (by SortComparison, by default by ViewSortHintAttribute) and track which are active, raising collection
// changes for both lists; AllActiveRegion; SingleActiveRegion (one active view at a time, as Prism's content control
// adapter creates it); behaviors; the adapter base that creates a region for a control; the mapping from control
// types to adapters; RegionManager.RegionName, the region that an element of the XAML names,
// created through the adapter mapped to the element's type when the bootstrapper hands its shell to CreateRegions.
// Not here: the region manager's collection of regions, scoped region managers, regions created later for elements
// of views (only the shell's are created, once), navigation and the default adapters and behaviors of the real
// library: the code creates its regions through its own adapters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>The name of the region that an element hosts, set in XAML, and the creation of those regions.</summary>
    public static class RegionManager
    {
        public static readonly DependencyProperty RegionNameProperty =
            DependencyProperty.RegisterAttached("RegionName", typeof(string), typeof(RegionManager));

        public static string GetRegionName(DependencyObject regionTarget) => (string)regionTarget.GetValue(RegionNameProperty);

        public static void SetRegionName(DependencyObject regionTarget, string regionName) => regionTarget.SetValue(RegionNameProperty, regionName);

        /// <summary>
        /// Creates the region of the element and of each element below it in the logical tree that names one, through
        /// the adapter that the mappings hold for the element's type (or its nearest base type).
        /// </summary>
        public static void CreateRegions(DependencyObject element, RegionAdapterMappings regionAdapterMappings)
        {
            var regionName = GetRegionName(element);
            if (!string.IsNullOrEmpty(regionName))
            {
                regionAdapterMappings.GetMapping(element.GetType()).Initialize(element, regionName);
            }

            foreach (var child in LogicalTreeHelper.GetChildren(element).OfType<DependencyObject>().ToList())
            {
                CreateRegions(child, regionAdapterMappings);
            }
        }
    }

    public interface IViewsCollection : IEnumerable<object>, INotifyCollectionChanged
    {
        bool Contains(object value);
    }

    public interface IRegion
    {
        string Name { get; set; }

        IViewsCollection Views { get; }

        IViewsCollection ActiveViews { get; }

        IRegionBehaviorCollection Behaviors { get; }

        Comparison<object> SortComparison { get; set; }

        void Add(object view);

        void Add(object view, string viewName);

        void Remove(object view);

        void Activate(object view);

        object GetView(string viewName);
    }

    public interface IRegionBehavior
    {
        IRegion Region { get; set; }

        void Attach();
    }

    public interface IRegionBehaviorCollection : IEnumerable<KeyValuePair<string, IRegionBehavior>>
    {
        /// <summary>Adds the behavior under the key and attaches it to the region at once.</summary>
        void Add(string key, IRegionBehavior regionBehavior);

        bool ContainsKey(string key);
    }

    public interface IRegionBehaviorFactory : IEnumerable<string>
    {
        IRegionBehavior CreateFromKey(string key);
    }

    public interface IRegionAdapter
    {
        IRegion Initialize(object regionTarget, string regionName);
    }

    /// <summary>A region whose views become active when activated.</summary>
    public class Region : IRegion
    {
        private readonly List<ViewItem> _items = new List<ViewItem>();
        private readonly ViewsCollection _views;
        private readonly ViewsCollection _activeViews;
        private Comparison<object> _sortComparison = DefaultSortComparison;

        public Region()
        {
            _views = new ViewsCollection(() => Sorted(_items));
            _activeViews = new ViewsCollection(() => Sorted(_items.Where(i => i.IsActive)));
            Behaviors = new RegionBehaviorCollection(this);
        }

        public string Name { get; set; }

        public virtual IViewsCollection Views => _views;

        public virtual IViewsCollection ActiveViews => _activeViews;

        public IRegionBehaviorCollection Behaviors { get; private set; }

        public Comparison<object> SortComparison
        {
            get => _sortComparison;
            set
            {
                _sortComparison = value;
                _views.Reset();
                _activeViews.Reset();
            }
        }

        public void Add(object view) => Add(view, null);

        public void Add(object view, string viewName)
        {
            if (view == null)
            {
                throw new ArgumentNullException(nameof(view));
            }

            if (_items.Any(i => i.View == view))
            {
                throw new InvalidOperationException("The view is already in the region.");
            }

            if (viewName != null && _items.Any(i => i.Name == viewName))
            {
                throw new ArgumentException($"The region already holds a view named {viewName}.", nameof(viewName));
            }

            _views.Change(() => _items.Add(new ViewItem(view, viewName)), view, NotifyCollectionChangedAction.Add);
        }

        public void Remove(object view)
        {
            var item = Find(view);
            Action remove = () => _items.Remove(item);
            if (item.IsActive)
            {
                var removeFromViews = remove;
                remove = () => _views.Change(removeFromViews, view, NotifyCollectionChangedAction.Remove);
                _activeViews.Change(remove, view, NotifyCollectionChangedAction.Remove);
            }
            else
            {
                _views.Change(remove, view, NotifyCollectionChangedAction.Remove);
            }
        }

        public virtual void Activate(object view)
        {
            var item = Find(view);
            if (!item.IsActive)
            {
                _activeViews.Change(() => item.IsActive = true, view, NotifyCollectionChangedAction.Add);
            }
        }

        public virtual void Deactivate(object view)
        {
            var item = Find(view);
            if (item.IsActive)
            {
                _activeViews.Change(() => item.IsActive = false, view, NotifyCollectionChangedAction.Remove);
            }
        }

        public object GetView(string viewName) => _items.FirstOrDefault(i => i.Name == viewName)?.View;

        private ViewItem Find(object view) =>
            _items.FirstOrDefault(i => i.View == view) ?? throw new ArgumentException("The view is not in the region.", nameof(view));

        private List<object> Sorted(IEnumerable<ViewItem> items) =>
            items.Select(i => i.View).OrderBy(v => v, Comparer<object>.Create(SortComparison)).ToList();

        /// <summary>Orders views by the hint of their ViewSortHintAttribute; views without one come first.</summary>
        private static int DefaultSortComparison(object x, object y)
        {
            string Hint(object view) => (view?.GetType().GetCustomAttributes(typeof(ViewSortHintAttribute), true).FirstOrDefault() as ViewSortHintAttribute)?.Hint;
            return string.Compare(Hint(x), Hint(y), StringComparison.Ordinal);
        }

        private sealed class ViewItem
        {
            internal ViewItem(object view, string name)
            {
                View = view;
                Name = name;
            }

            internal object View { get; }

            internal string Name { get; }

            internal bool IsActive { get; set; }
        }
    }

    /// <summary>A region in which every view is active.</summary>
    public class AllActiveRegion : Region
    {
        public override IViewsCollection ActiveViews => Views;

        public override void Activate(object view)
        {
            if (!Views.Contains(view))
            {
                throw new ArgumentException("The view is not in the region.", nameof(view));
            }
        }
    }

    /// <summary>A region in which one view at a time is active: activating a view deactivates the active one.</summary>
    public class SingleActiveRegion : Region
    {
        public override void Activate(object view)
        {
            var active = ActiveViews.FirstOrDefault();
            if (active != null && active != view)
            {
                Deactivate(active);
            }

            base.Activate(view);
        }
    }

    /// <summary>The views of a region as the region lists them now, sorted.</summary>
    internal sealed class ViewsCollection : IViewsCollection
    {
        private readonly Func<List<object>> _list;

        internal ViewsCollection(Func<List<object>> list)
        {
            _list = list;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public bool Contains(object value) => _list().Contains(value);

        public IEnumerator<object> GetEnumerator() => _list().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>Makes the change and raises it with the view's place in the list before (remove) or after (add).</summary>
        internal void Change(Action change, object view, NotifyCollectionChangedAction action)
        {
            var index = action == NotifyCollectionChangedAction.Remove ? _list().IndexOf(view) : -1;
            change();
            if (action == NotifyCollectionChangedAction.Add)
            {
                index = _list().IndexOf(view);
            }

            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(action, view, index));
        }

        internal void Reset() => CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    internal sealed class RegionBehaviorCollection : IRegionBehaviorCollection
    {
        private readonly IRegion _region;
        private readonly Dictionary<string, IRegionBehavior> _behaviors = new Dictionary<string, IRegionBehavior>();

        internal RegionBehaviorCollection(IRegion region)
        {
            _region = region;
        }

        public void Add(string key, IRegionBehavior regionBehavior)
        {
            if (regionBehavior == null)
            {
                throw new ArgumentNullException(nameof(regionBehavior));
            }

            _behaviors.Add(key, regionBehavior);
            regionBehavior.Region = _region;
            regionBehavior.Attach();
        }

        public bool ContainsKey(string key) => _behaviors.ContainsKey(key);

        public IEnumerator<KeyValuePair<string, IRegionBehavior>> GetEnumerator() => _behaviors.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Base of a behavior: OnAttach runs when it is attached to its region.</summary>
    public abstract class RegionBehavior : IRegionBehavior
    {
        public IRegion Region { get; set; }

        public bool IsAttached { get; private set; }

        public void Attach()
        {
            if (Region == null)
            {
                throw new InvalidOperationException("The behavior has no region to attach to.");
            }

            IsAttached = true;
            OnAttach();
        }

        protected abstract void OnAttach();
    }

    /// <summary>The behaviors that every adapter attaches to the regions it creates, by key.</summary>
    public class RegionBehaviorFactory : IRegionBehaviorFactory
    {
        private readonly Dictionary<string, Type> _behaviorTypes = new Dictionary<string, Type>();

        public void AddIfMissing(string behaviorKey, Type behaviorType)
        {
            if (!_behaviorTypes.ContainsKey(behaviorKey))
            {
                _behaviorTypes.Add(behaviorKey, behaviorType);
            }
        }

        public IRegionBehavior CreateFromKey(string key) => (IRegionBehavior)Activator.CreateInstance(_behaviorTypes[key]);

        public IEnumerator<string> GetEnumerator() => _behaviorTypes.Keys.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Creates a region for a control of type T: the region, then the control adapted to it, then its behaviors.</summary>
    public abstract class RegionAdapterBase<T> : IRegionAdapter where T : class
    {
        protected RegionAdapterBase(IRegionBehaviorFactory regionBehaviorFactory)
        {
            RegionBehaviorFactory = regionBehaviorFactory;
        }

        public IRegionBehaviorFactory RegionBehaviorFactory { get; set; }

        public IRegion Initialize(T regionTarget, string regionName)
        {
            if (regionTarget == null)
            {
                throw new ArgumentNullException(nameof(regionTarget));
            }

            var region = CreateRegion();
            region.Name = regionName;
            Adapt(region, regionTarget);
            AttachBehaviors(region, regionTarget);
            return region;
        }

        IRegion IRegionAdapter.Initialize(object regionTarget, string regionName) =>
            Initialize(regionTarget as T ?? throw new InvalidOperationException($"The adapter is for {typeof(T).Name}, not {regionTarget?.GetType().Name}."), regionName);

        /// <summary>Attaches the factory's behaviors that the region does not have yet.</summary>
        protected virtual void AttachBehaviors(IRegion region, T regionTarget)
        {
            foreach (var key in RegionBehaviorFactory ?? Enumerable.Empty<string>())
            {
                if (region.Behaviors.ContainsKey(key))
                {
                    continue;
                }

                var behavior = RegionBehaviorFactory.CreateFromKey(key);
                if (behavior is Behaviors.IHostAwareRegionBehavior hostAware)
                {
                    hostAware.HostControl = regionTarget as DependencyObject;
                }

                region.Behaviors.Add(key, behavior);
            }
        }

        protected abstract void Adapt(IRegion region, T regionTarget);

        protected abstract IRegion CreateRegion();
    }

    /// <summary>Which adapter creates the regions of which control type.</summary>
    public class RegionAdapterMappings
    {
        private readonly Dictionary<Type, IRegionAdapter> _mappings = new Dictionary<Type, IRegionAdapter>();

        public void RegisterMapping(Type controlType, IRegionAdapter adapter)
        {
            if (controlType == null)
            {
                throw new ArgumentNullException(nameof(controlType));
            }

            if (_mappings.ContainsKey(controlType))
            {
                throw new InvalidOperationException($"An adapter is already registered for {controlType.Name}.");
            }

            _mappings.Add(controlType, adapter ?? throw new ArgumentNullException(nameof(adapter)));
        }

        /// <summary>The adapter of the control type or of its nearest base type.</summary>
        public IRegionAdapter GetMapping(Type controlType)
        {
            for (var type = controlType; type != null; type = type.BaseType)
            {
                if (_mappings.TryGetValue(type, out var adapter))
                {
                    return adapter;
                }
            }

            throw new KeyNotFoundException($"No region adapter is registered for {controlType.Name}.");
        }
    }

    /// <summary>Gives a view's place among the views of a region (ordinal order of the hints).</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ViewSortHintAttribute : Attribute
    {
        public ViewSortHintAttribute(string hint)
        {
            Hint = hint;
        }

        public string Hint { get; private set; }
    }
}

namespace Microsoft.Practices.Prism.Regions.Behaviors
{
    /// <summary>A behavior that needs the control that hosts its region.</summary>
    public interface IHostAwareRegionBehavior : IRegionBehavior
    {
        DependencyObject HostControl { get; set; }
    }
}
