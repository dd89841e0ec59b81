/*
 * Hosts a collapsible list whose item containers are opened and closed by clicks, in either
 * single-selection or multiselect mode, and can cap each open container's height so all of them
 * fit in the control's height. A click goes through ContainerMouseDown, which flips the
 * container's IsSelected, updates SelectedItem and saves the open states through the
 * AccordionStateKeeper. When the generator reports its containers are ready, or a keeper is
 * attached, the states are applied again from SelectedItem or from the static ItemsStates map.
 * Size and item changes re-run CalculateExpanderSizes while FillAvailableSpace is on. The
 * FillAvailableSpace and IsMultiselect callbacks turn each other off, so at most one of them stays
 * true.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using VelnoLin.Presentation.Controls.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Presentation.Controls
{
    public class Accordion : ItemsControl
    {
        /// <summary>
        /// Replacing the keeper first saves the current open states to the old keeper, then loads
        /// states from the new one and applies them.
        /// </summary>
        public static readonly DependencyProperty AccordionStateKeeperProperty =
            DependencyPropertyUtil.Register<AccordionStateKeeper, Accordion>(accordion => accordion.AccordionStateKeeper,
                AccordionStateKeeperChanged);

        /// <summary>
        /// While true, height changes and item collection changes recompute the expanded heights;
        /// turning it on also switches IsMultiselect off.
        /// </summary>
        public static readonly DependencyProperty FillAvailableSpaceProperty =
            DependencyProperty.Register("FillAvailableSpace", typeof(bool), typeof(Accordion),
                new PropertyMetadata(false, HandleFillAvailableSpaceChanged));

        /// <summary>
        /// When set, this template replaces the header template of each generated container;
        /// changing it updates containers that already exist.
        /// </summary>
        public static readonly DependencyProperty ItemHeaderTemplateProperty =
            DependencyProperty.Register("ItemHeaderTemplate", typeof(DataTemplate), typeof(Accordion),
                new PropertyMetadata(null, HandleItemHeaderTemplateChanged));

        /// <summary>
        /// In single mode this is the one open item; in multiselect it is the item most recently
        /// opened by a click, and closing an item leaves it unchanged.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyPropertyUtil.Register<object, Accordion>(accordion => accordion.SelectedItem, OnSelectedItemChanged);

        /// <summary>
        /// Turning this on switches FillAvailableSpace off.
        /// </summary>
        public static readonly DependencyProperty IsMultiselectProperty =
            DependencyProperty.Register("IsMultiselect", typeof(bool), typeof(Accordion),
                new UIPropertyMetadata(false, HandleIsMultiSelectChanged));

        /// <summary>
        /// Static, so every Accordion shares it: items with the same GetItemId value in different
        /// accordions read and write one entry. Each value records whether that item is open.
        /// </summary>
        private static readonly Dictionary<string, bool> ItemsStates = new Dictionary<string, bool>();
        /// <summary>
        /// Last handled ActualHeight, so size changes that leave the height unchanged do not
        /// trigger a recalculation.
        /// </summary>
        private double _oldHeight;

        static Accordion()
        {
            // Registered once for the class, so it receives SizeChanged from every Accordion
            // instance.
            EventManager.RegisterClassHandler(typeof(Accordion), SizeChangedEvent,
                new SizeChangedEventHandler(HandleSizeChanged));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(Accordion),
                new FrameworkPropertyMetadata(typeof(Accordion)));
        }

        public Accordion()
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            // ContainerFromItem returns no container until generation has finished, so selection
            // states are applied when the status changes.
            ItemContainerGenerator.StatusChanged += HandleStatusChanged;
            if (Items is INotifyCollectionChanged collection)
                collection.CollectionChanged += HandleItemsChanged;
        }

        ~Accordion()
        {
            if (ItemContainerGenerator != null)
                ItemContainerGenerator.StatusChanged -= HandleStatusChanged;
        }

        public AccordionStateKeeper AccordionStateKeeper
        {
            get => (AccordionStateKeeper)GetValue(AccordionStateKeeperProperty);
            set => SetValue(AccordionStateKeeperProperty, value);
        }

        public bool FillAvailableSpace
        {
            get => (bool)GetValue(FillAvailableSpaceProperty);
            set => SetValue(FillAvailableSpaceProperty, value);
        }

        public DataTemplate ItemHeaderTemplate
        {
            get => (DataTemplate)GetValue(ItemHeaderTemplateProperty);
            set => SetValue(ItemHeaderTemplateProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public bool IsMultiselect
        {
            get => (bool)GetValue(IsMultiselectProperty);
            set => SetValue(IsMultiselectProperty, value);
        }

        /// <summary>
        /// Each visible container's height cap is the space left after all visible headers.
        /// Example: ActualHeight 300 and three headers of 30. The first gets 300-0-30-60=210, the
        /// second 300-30-30-30=210, and the third 300-60-30-0=210.
        /// </summary>
        public void CalculateExpanderSizes()
        {
            // Nothing is laid out yet, so there is no height to share out.
            if (ActualHeight.AlmostEqual(0))
                return;

            // Determine the visible item containers of the accordion
            var visibleContainers = new List<AccordionItemContainer>();
            foreach (var item in Items)
            {
                if (!(ItemContainerGenerator.ContainerFromItem(item) is AccordionItemContainer itemContainer))
                    continue;

                if (itemContainer.Visibility != Visibility.Collapsed)
                {
                    // Removing the previous cap and forcing layout lets HeaderSize and the
                    // content's DesiredSize be measured without it.
                    itemContainer.ExpandedHeight = double.NaN;
                    itemContainer.UpdateLayout();
                    visibleContainers.Add(itemContainer);
                }
            }

            // Iterate for each container the occupied space by other containers and calculate the maximum available height
            var currentOccupiedHeight = 0d;
            var calculatedContainers = new List<AccordionItemContainer>();
            foreach (var container in visibleContainers)
            {
                // Headers of the containers that come after this one; containers already handled
                // are counted in currentOccupiedHeight instead.
                var otherHeaderHeight = visibleContainers
                    .Where(c => !ReferenceEquals(c, container) && !calculatedContainers.Contains(c))
                    .Sum(c => c.HeaderSize);

                // A single NaN HeaderSize makes the sum NaN, which would spoil the subtraction
                // below.
                if (double.IsNaN(otherHeaderHeight))
                    otherHeaderHeight = 0;

                var maxPossibleContainerSize = Math.Max(0,
                    ActualHeight - currentOccupiedHeight - container.HeaderSize - otherHeaderHeight);

                maxPossibleContainerSize = Math.Min(ActualHeight, maxPossibleContainerSize);
                // When the content does not fit or there is no room left, NaN leaves the container
                // to size itself.
                if (container.ContentUIElement.DesiredSize.Height > maxPossibleContainerSize ||
                    maxPossibleContainerSize.AlmostEqual(0))
                    container.ExpandedHeight = double.NaN;
                else
                    container.ExpandedHeight = maxPossibleContainerSize;

                currentOccupiedHeight += container.HeaderSize;

                calculatedContainers.Add(container);
            }
        }

        /// <summary>
        /// The click toggles the container. In single mode, clicking the open container closes it
        /// and returns before any state is saved; clicking another container closes the previous
        /// one first. In multiselect, the new state is recorded in ItemsStates before the toggle.
        /// </summary>
        public void ContainerMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is AccordionItemContainer container))
                return;

            if (!IsMultiselect)
            {
                if (container.IsSelected)
                {
                    container.IsSelected = !container.IsSelected;
                    SelectedItem = null;
                    return;
                }

                if (SelectedItem != null)
                {
                    if (ItemContainerGenerator.ContainerFromItem(SelectedItem) is AccordionItemContainer selectedItemContainer)
                        selectedItemContainer.IsSelected = false;
                    // Clearing SelectedItem also runs OnSelectedItemChanged, which closes every
                    // container.
                    SelectedItem = null;
                }
            }
            else
            {
                if (ItemContainerGenerator.ItemFromContainer(container) is IAccordionItemId containerItem)
                {
                    var id = containerItem.GetItemId();
                    // Stores the state the container will have after the toggle below.
                    ItemsStates[id] = !container.IsSelected;
                }
            }

            container.IsSelected = !container.IsSelected;

            if (container.IsSelected)
                SelectedItem = ItemContainerGenerator.ItemFromContainer(container);

            TryPersistState(AccordionStateKeeper);
        }

        /// <summary>
        /// Items that are already containers are shown directly, with no wrapper generated.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is AccordionItemContainer;
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            // Detaches the container from this accordion when it stops being used for the item.
            if (element is AccordionItemContainer itemContainer)
                itemContainer.Owner = null;
            base.ClearContainerForItemOverride(element, item);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Owner gives the container a reference back to this accordion.
            var container = new AccordionItemContainer {Owner = this};

            // ItemHeaderTemplate is dominant if present
            if (ItemHeaderTemplate != null)
                container.HeaderTemplate = ItemHeaderTemplate;

            return container;
        }

        #region Private Methods

        private void HandleItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (FillAvailableSpace)
                CalculateExpanderSizes();
        }

        /// <summary>
        /// Item and newValue are compared by reference. A null value closes every container. In
        /// multiselect, only the matching container is opened and the rest are left as they are. In
        /// single mode, only the match is open.
        /// </summary>
        private static void OnSelectedItemChanged(Accordion accordion, object oldValue, object newValue)
        {
            foreach (var item in accordion.Items)
            {
                if (!(accordion.ItemContainerGenerator.ContainerFromItem(item) is AccordionItemContainer itemContainer))
                    continue;

                if (newValue == null)
                    itemContainer.IsSelected = false;
                else if (accordion.IsMultiselect && item == newValue)
                    itemContainer.IsSelected = true;
                else if (!accordion.IsMultiselect)
                    itemContainer.IsSelected = item == newValue;
            }
        }

        private static void AccordionStateKeeperChanged(Accordion accordion, AccordionStateKeeper oldValue,
            AccordionStateKeeper newValue)
        {
            // Saving to the old keeper must come first; the restore below reloads states and would
            // overwrite them.
            if (oldValue != null)
                accordion.TryPersistState(oldValue);

            if (newValue != null)
                accordion.TryRestoreState();
        }

        private static void HandleFillAvailableSpaceChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs args)
        {
            if (!(dependencyObject is Accordion accordion))
                return;

            if (args.NewValue is bool newValue && newValue)
            {
                accordion.IsMultiselect = false;
                accordion.CalculateExpanderSizes();
            }
            else
            {
                // Switching off removes the height caps from visible containers so their heights
                // are automatic again.
                foreach (var item in accordion.Items)
                {
                    if (!(accordion.ItemContainerGenerator.ContainerFromItem(item) is AccordionItemContainer itemContainer))
                        continue;

                    if (itemContainer.Visibility != Visibility.Collapsed)
                        itemContainer.ExpandedHeight = double.NaN;
                }
            }
        }

        private static void HandleIsMultiSelectChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs args)
        {
            if (!(dependencyObject is Accordion accordion))
                return;

            if (args.NewValue is bool isMultiselect && isMultiselect)
                accordion.FillAvailableSpace = false;
        }

        private static void HandleItemHeaderTemplateChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs args)
        {
            if (!(dependencyObject is Accordion accordion))
                return;

            foreach (var item in accordion.Items)
            {
                if (accordion.ItemContainerGenerator.ContainerFromItem(item) is AccordionItemContainer itemContainer)
                    itemContainer.HeaderTemplate = accordion.ItemHeaderTemplate;
            }
        }

        private static void HandleSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Exact comparison with the last handled height; a width-only resize returns here.
            if (!(sender is Accordion accordion) || accordion.ActualHeight == accordion._oldHeight)
                return;
            accordion._oldHeight = accordion.ActualHeight;

            if (accordion.FillAvailableSpace)
                accordion.CalculateExpanderSizes();
        }

        private void TryPersistState(AccordionStateKeeper keeper)
        {
            // The snapshot holds only items that both have a generated container and implement
            // IAccordionItemId; other items are skipped.
            var accordionState = new AccordionConfiguration();

            foreach (var item in Items)
            {
                var itemContainer = ItemContainerGenerator.ContainerFromItem(item) as AccordionItemContainer;
                var itemConfiguration = item as IAccordionItemId;

                if (itemContainer == null || itemConfiguration == null)
                    continue;

                accordionState.Configuration.Add(new AccordionItemConfiguration(
                    itemConfiguration.GetItemId(), itemContainer.IsSelected));
            }

            keeper.InvokeOnInstanceIfNotNull(k => k.SaveConfiguration(accordionState));
        }


        private void TryRestoreState()
        {
            if (AccordionStateKeeper != null)
            {
                // Loaded states overwrite matching entries in the shared map, and new ids are
                // added.
                var restoredAccordionState = AccordionStateKeeper.LoadConfiguration();
                foreach (var item in restoredAccordionState.Configuration)
                {
                    if (ItemsStates.ContainsKey(item.Id))
                        ItemsStates[item.Id] = item.State;
                    else
                        ItemsStates.Add(item.Id, item.State);
                }
            }

            // Runs even without a keeper, so the current states are applied either way.
            UpdateSelectedVisualStates(out _);
        }


        private void HandleStatusChanged(object sender, System.EventArgs e)
        {
            // Containers exist only in this status; in any other status the lookups below would
            // find nothing.
            if (ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
                return;

            UpdateSelectedVisualStates(out _);
        }

        /// <summary>
        /// In single mode, only SelectedItem is opened when it is still in Items; otherwise the
        /// first item is opened, or nothing when Items is empty. In multiselect, each id not yet in
        /// ItemsStates is added as open, and items without an id are always opened. The out list
        /// mirrors the multiselect states.
        /// </summary>
        private void UpdateSelectedVisualStates(out List<AccordionItemConfiguration> accordionState)
        {
            var firstItem = (Items.Count == 0 ? null : Items[0]);
            // Example: SelectedItem was removed from Items, so Items[0] becomes the open item and
            // is written back below.
            var savedItem = (SelectedItem != null && Items.Contains(SelectedItem) ? SelectedItem : firstItem);
            accordionState = new List<AccordionItemConfiguration>();

            foreach (var item in Items)
            {
                if (!(ItemContainerGenerator.ContainerFromItem(item) is AccordionItemContainer itemContainer))
                    continue;

                if (IsMultiselect)
                {
                    if (item is IAccordionItemId multiselectItem)
                    {
                        var itemId = multiselectItem.GetItemId();
                        if (!ItemsStates.ContainsKey(itemId))
                            ItemsStates.Add(itemId, true);

                        accordionState.Add(new AccordionItemConfiguration(itemId, ItemsStates[itemId]));
                        itemContainer.IsSelected = ItemsStates[itemId];
                    }
                    else
                        itemContainer.IsSelected = true;
                }
                else
                    itemContainer.IsSelected = item == savedItem;
            }

            // Writing SelectedItem back raises OnSelectedItemChanged, which sets IsSelected again
            // on every container. In multiselect mode the restored states are kept as they are.
            if (!IsMultiselect)
                SelectedItem = savedItem;
        }

        #endregion
    }
}
