/*
 * A multi-select ListBox that shows a tooth chart. Its items are anatomic regions built from a
 * fixed list of tooth numbers, either the permanent list or the mixed-dentition list. It keeps the
 * ListBox's SelectedItems and the SelectedRegions collection in step in both directions, matching
 * regions by LogicalName, with _isSynchronizingSelection stopping each direction from triggering
 * the other. With AutoSelectDentitionEnabled, IsMixedDention is recomputed from the selected
 * regions whenever either property changes. A reset button template part clears the selection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using VelnoLin.Business.Model.AnatomicRegion;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Weak;

namespace VelnoLin.Presentation.Controls.Odontogram
{
    [TemplatePart(Name = TEMPLATE_PART_NAMING_PART_RESET_BUTTON, Type = typeof(ButtonBase))]
    public class Odontogram : ListBox
    {
        #region Constants

        private const string TEMPLATE_PART_NAMING_PART_RESET_BUTTON = "PART_ResetButton";

        private const string PROPERTY_CATEGORY_EVVOVIK_PROPERTIES = "Evvovik.Properties";

        /// <summary>
        /// The registered name must match the IsMixedDention wrapper property, spelling included,
        /// for bindings to resolve.
        /// </summary>
        private const string IS_MIXED_DENTITION_PROPERTY_NAME = "IsMixedDention";

        private const string AUTO_SELECT_DENTITION_ENABLED_PROPERTY_NAME = "AutoSelectDentitionEnabled";

        #endregion

        #region Fields

        /// <summary>
        /// Kept so its Click handler can be detached when the template is applied again.
        /// </summary>
        private ButtonBase _resetButton;

        /// <summary>
        /// True while either sync method or an ItemsSource rebuild is running. Both sync methods
        /// return immediately while it is set.
        /// </summary>
        private bool _isSynchronizingSelection;

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Changing the dentition rebuilds ItemsSource and then reapplies SelectedRegions to the
        /// new items.
        /// </summary>
        public static readonly DependencyProperty IsMixedDentionProperty = DependencyProperty.Register(IS_MIXED_DENTITION_PROPERTY_NAME,typeof(bool),typeof(Odontogram),new PropertyMetadata(false,(dobject, eventArgs) => ((Odontogram)dobject).UpdateAnatomicRegionsData(true)));

        public static readonly DependencyProperty IsColorDifferenceActiveProperty =
            DependencyPropertyUtil.Register((Odontogram e) => e.IsColorDifferenceActive, true);

        public static readonly DependencyProperty AutoSelectDentitionEnabledProperty = DependencyProperty.Register(AUTO_SELECT_DENTITION_ENABLED_PROPERTY_NAME,typeof(bool),typeof(Odontogram),new PropertyMetadata(false, (d, e) => ((Odontogram)d).PerformAutoSelectDentitionEnabled()));

        /// <summary>
        /// The default collection instance lives in the metadata and is therefore shared, so each
        /// Odontogram sets its own collection in its constructor.
        /// </summary>
        public static readonly DependencyProperty SelectedRegionsProperty = DependencyPropertyUtil.Register((Odontogram e) => e.SelectedRegions, new ObservableCollection<IAnatomicRegion>(), OnSelectedRegionsChanged);

        #endregion

        #region ListBox

        static Odontogram()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Odontogram), new FrameworkPropertyMetadata(typeof(Odontogram)));
            // The 20 primary-tooth names (51–55, 61–65, 71–75, 81–85). They are read only by the
            // auto-select check, which treats a selection made up solely of these as mixed
            // dentition.
            _mixedDentitionAnatomicRegionNames = new List<AnatomicRegionName>
                                                     {
                                                         AnatomicRegionName.Tooth51, 
                                                         AnatomicRegionName.Tooth52, 
                                                         AnatomicRegionName.Tooth53, 
                                                         AnatomicRegionName.Tooth54, 
                                                         AnatomicRegionName.Tooth55, 
                                                         AnatomicRegionName.Tooth61, 
                                                         AnatomicRegionName.Tooth62, 
                                                         AnatomicRegionName.Tooth63, 
                                                         AnatomicRegionName.Tooth64, 
                                                         AnatomicRegionName.Tooth65, 
                                                         AnatomicRegionName.Tooth71, 
                                                         AnatomicRegionName.Tooth72, 
                                                         AnatomicRegionName.Tooth73, 
                                                         AnatomicRegionName.Tooth74, 
                                                         AnatomicRegionName.Tooth75, 
                                                         AnatomicRegionName.Tooth81, 
                                                         AnatomicRegionName.Tooth82, 
                                                         AnatomicRegionName.Tooth83, 
                                                         AnatomicRegionName.Tooth84, 
                                                         AnatomicRegionName.Tooth85, 
                                                     };
        }

        public Odontogram()
        {
            // Both sync methods do nothing unless the selection mode stays Multiple.
            SelectionMode = SelectionMode.Multiple;

            // SetCurrentValue leaves the property's value source untouched, so a binding or setter
            // applied later is not blocked by a local value. It also runs
            // OnSelectedRegionsChanged, which subscribes to the new collection.
            SetCurrentValue(SelectedRegionsProperty, new ObservableCollection<IAnatomicRegion>());

            // IsMixedDention is still false here, so the permanent teeth are loaded.
            UpdateAnatomicRegionsData(true);
        }

        #endregion

        #region Properties

        [Category(PROPERTY_CATEGORY_EVVOVIK_PROPERTIES)]
        public bool IsMixedDention
        {
            get { return (bool)GetValue(IsMixedDentionProperty); }
            set { SetValue(IsMixedDentionProperty, value); }
        }

        [Category(PROPERTY_CATEGORY_EVVOVIK_PROPERTIES)]
        public bool IsColorDifferenceActive
        {
            get { return (bool)GetValue(IsColorDifferenceActiveProperty); }
            set { SetValue(IsColorDifferenceActiveProperty, value); }
        }

        [Category(PROPERTY_CATEGORY_EVVOVIK_PROPERTIES)]
        public bool AutoSelectDentitionEnabled
        {
            get { return (bool)GetValue(AutoSelectDentitionEnabledProperty); }
            set { SetValue(AutoSelectDentitionEnabledProperty, value); }
        }

        [Category(PROPERTY_CATEGORY_EVVOVIK_PROPERTIES)]
        public ObservableCollection<IAnatomicRegion> SelectedRegions
        {
            get { return (ObservableCollection<IAnatomicRegion>)GetValue(SelectedRegionsProperty); }
            set { SetValue(SelectedRegionsProperty, value); }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Split on TOOTH_DELIMITER into one item per entry, in this order: 20 entries here and 32
        /// in the permanent string.
        /// </summary>
        private const string MIXED_DENTITION_TEETH_STRING = "55,54,53,52,51,61,62,63,64,65,85,84,83,82,81,71,72,73,74,75";

        private const string PERMANENT_DENTITION_TEETH_STRING = "18,17,16,15,14,13,12,11,21,22,23,24,25,26,27,28,48,47,46,45,44,43,42,41,31,32,33,34,35,36,37,38";

        private const char TOOTH_DELIMITER = ',';

        private static readonly List<AnatomicRegionName> _mixedDentitionAnatomicRegionNames;

        private static void OnSelectedRegionsChanged(Odontogram target, ObservableCollection<IAnatomicRegion> oldValue, ObservableCollection<IAnatomicRegion> newValue)
        {
            if (oldValue != null)
            {
                oldValue.CollectionChanged -= WeakEventHandler<Odontogram, System.Collections.Specialized.NotifyCollectionChangedEventArgs>.Create(target.SelectedAnatomicRegionsCollectionChanged).Handler;
            }

            if (newValue != null)
            {
                // Subscribes through WeakEventHandler, passing a callback that removes the handler
                // from newValue.
                newValue.CollectionChanged += WeakEventHandler<Odontogram, System.Collections.Specialized.NotifyCollectionChangedEventArgs>.Create(target.SelectedAnatomicRegionsCollectionChanged, wh => newValue.CollectionChanged -= wh.Handler).Handler;
            }

            // Replacing the collection recomputes dentition and selection against the new
            // contents.
            target.PerformAutoSelectDentitionEnabled();
        }

        private void HandleResetButtonClicked(object sender, RoutedEventArgs e)
        {
            ClearSelection();
        }

        private void PerformAutoSelectDentitionEnabled()
        {
            if (this.AutoSelectDentitionEnabled)
            {
                var oldValue = this.IsMixedDention;
                // Any() is needed because All() is true on an empty set. For example, {51, 62}
                // gives true, {51, 11} gives false, and an empty selection gives false.
                this.IsMixedDention = this.SelectedRegions.Any() && this.SelectedRegions.All(anatomicRegion => _mixedDentitionAnatomicRegionNames.Contains(anatomicRegion.LogicalName));

                // If the value changed, its property callback has already rebuilt the items and
                // synced the selection; only the unchanged case needs a sync here.
                if (oldValue == this.IsMixedDention)
                {
                    this.UpdateAnatomicRegionsData(false);
                }
            }
            else
            {
                this.UpdateAnatomicRegionsData(false);
            }
        }

        private void UpdateAnatomicRegionsData(bool updateItemsSource)
        {
            if (updateItemsSource)
            {
                // Keeps selection changes caused by replacing the items from removing entries in
                // SelectedRegions.
                this._isSynchronizingSelection = true;

                var isDentalchartFdi = false;
                // Without a SiteManager, regions are created with FDI set to false.
                if (SiteFactory.GetInstance().SiteManager != null)
                {
                    isDentalchartFdi = SiteFactory.GetInstance().SiteManager.IsDentalChartFDI;
                }

                // Every rebuild creates new region objects, which is why selection matching
                // elsewhere uses LogicalName rather than reference equality.
                this.ItemsSource = IsMixedDention
                                       ? MIXED_DENTITION_TEETH_STRING.Split(TOOTH_DELIMITER).Select(anatomicRegion => AnatomicRegion.CreateFromString(anatomicRegion, isDentalchartFdi))
                                       : PERMANENT_DENTITION_TEETH_STRING.Split(TOOTH_DELIMITER).Select(anatomicRegion => AnatomicRegion.CreateFromString(anatomicRegion, isDentalchartFdi));

                this._isSynchronizingSelection = false;
            }

            // Reapplies the current SelectedRegions to the items; the null arguments are not read.
            this.SelectedAnatomicRegionsCollectionChanged(null,null);
        }

        private void SelectedAnatomicRegionsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (SelectionMode.Multiple != SelectionMode || SelectedRegions == null || _isSynchronizingSelection)
            {
                return;
            }

            _isSynchronizingSelection = true;

            // Rebuilds SelectedItems from scratch. A selected region with no matching item, such
            // as tooth 11 while the mixed chart is shown, stays in SelectedRegions but is not
            // shown as selected.
            SelectedItems.Clear();

            foreach (var anatomicRegion in Items.Cast<IAnatomicRegion>().Select(anatomicRegion => new { anatomicRegion, currentRegion = SelectedRegions.FirstOrDefault(selectedRegion => selectedRegion.LogicalName == anatomicRegion.LogicalName) }).Where(b => b.currentRegion != null).Select(b => b.anatomicRegion))
            {
                SelectedItems.Add(anatomicRegion);
            }

            _isSynchronizingSelection = false;
        }

        /// <summary>
        /// The reverse direction. A selected item missing from SelectedRegions is added, and an
        /// unselected item whose name is present has its entry removed. Entries whose names are not
        /// among the items are left as they are.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            if (SelectionMode.Multiple != SelectionMode || SelectedRegions == null || _isSynchronizingSelection)
            {
                return;
            }

            // Set so that the Add and Remove calls below, which raise CollectionChanged, do not
            // run the other sync.
            _isSynchronizingSelection = true;

            foreach (IAnatomicRegion anatomicRegion in Items)
            {
                var currentRegion = SelectedRegions.FirstOrDefault(selectedRegion => selectedRegion.LogicalName == anatomicRegion.LogicalName);
                if (SelectedItems.Contains(anatomicRegion) && (currentRegion == null))
                {
                    SelectedRegions.Add(anatomicRegion);
                }
                else if (!SelectedItems.Contains(anatomicRegion) && (currentRegion != null))
                {
                    SelectedRegions.Remove(currentRegion);
                }
            }

            _isSynchronizingSelection = false;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (_resetButton != null)
            {
                _resetButton.Click -= HandleResetButtonClicked;
            }

            // If the template has no reset button, a detached Button is used so the handler always
            // has a target; it is never displayed.
            _resetButton = GetTemplateChild(TEMPLATE_PART_NAMING_PART_RESET_BUTTON) as ButtonBase ?? new Button();
            _resetButton.Click += HandleResetButtonClicked;
        }

        #endregion

        #region Methods

        public void ClearSelection()
        {
            // Clearing SelectedItems removes the entries for shown items through
            // OnSelectionChanged. Clearing SelectedRegions then also drops entries that have no
            // matching item.
            SelectedItems.Clear();
            SelectedRegions.Clear();
        }

        #endregion
    }
}
