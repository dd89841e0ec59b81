/*
 * Keeps one indication's description together with its regions in two forms that stay in step: a
 * list of classic region strings and an observable collection of anatomic regions. The constructor
 * builds the anatomic regions from the strings. After that, any change to the collection rebuilds
 * the strings. It then raises change notifications for the strings and for the display text
 * formatted from them. IsModified reports whether the item carries any content.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using VelnoLin.Business.Model.AnatomicRegion;
using VelnoLin.Tools.Types;
using System.Collections.Specialized;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Tools;

namespace Evvovik.Exposure.Client.ViewModels
{
    public sealed class RealIndicationItemViewModel : NotifyPropertyChangedBase, IOdontogramSupporter
    {
        #region Properties /////////////////////////////////////////////////////

        private string _description;
        public string Description
        {
            get { return _description; }
            set { CompareSetRaiseProperty(ref _description, value, () => Description); }
        }

        /// <summary>
        /// This is a copy, so edits to the source collection passed to the constructor do not reach
        /// it. It is replaced whenever AnatomicRegions changes.
        /// </summary>
        public IReadOnlyCollection<string> ClassicRegions { get; private set; }

        private bool _isOdontogramEnabled;
        public bool IsOdontogramEnabled
        {
            get { return _isOdontogramEnabled; }
            set { CompareSetRaiseProperty(ref _isOdontogramEnabled, value, () => IsOdontogramEnabled); }
        }

        private ObservableCollection<IAnatomicRegion> _anatomicRegions;
        public ObservableCollection<IAnatomicRegion> AnatomicRegions
        {
            get { return _anatomicRegions; }
            private set
            {
                // One callback detaches and the other attaches the change handler on whatever
                // collection _anatomicRegions holds when it runs. This way only the current
                // collection drives the string rebuild.
                CompareSetRaiseProperty(ref _anatomicRegions, value,
                    () =>
                    {
                        if (_anatomicRegions != null)
                        {
                            _anatomicRegions.CollectionChanged -= HandleAnatomicRegionsCollectionChanged;
                        }
                    },
                    () =>
                    {
                        if (_anatomicRegions != null)
                        {
                            _anatomicRegions.CollectionChanged += HandleAnatomicRegionsCollectionChanged;
                        }
                    },
                    () => AnatomicRegions,
                    UpdateOnAnatomicRegionsCollectionChanged,
                    null);
            }
        }

        public string AnatomicRegionString
        {
            // This value is computed on every read from ClassicRegions and is not stored. It
            // therefore needs the explicit notification raised in
            // UpdateOnAnatomicRegionsCollectionChanged. FDI notation is used when the setting is
            // on.
            get { return AnatomicRegion.BuildAnatomicRegionString(ClassicRegionCollection.Build(ClassicRegions), SettingsAdapter.IsDentalChartFdi); }
        }
        #endregion Properties //////////////////////////////////////////////////

        #region Constructors
        /// <summary>
        /// Enables the odontogram by default.
        /// </summary>
        public RealIndicationItemViewModel(string description, IClassicRegionCollection classicRegions)
            : this(description, classicRegions, true) { }

        public RealIndicationItemViewModel(string description, IClassicRegionCollection classicRegions, bool isOdontogramEnabled)
        {
            _description = description;
            ClassicRegions = classicRegions.ToList();
            _isOdontogramEnabled = isOdontogramEnabled;

            // Assigning through the property rather than the field makes sure the
            // collection-changed handler is attached.
            AnatomicRegions = new ObservableCollection<IAnatomicRegion>(classicRegions.Select(anatomicRegion =>
                AnatomicRegion.CreateFromString(anatomicRegion, SettingsAdapter.IsDentalChartFdi)));
        }
        #endregion Constructors

        #region Updating
        private void HandleAnatomicRegionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateOnAnatomicRegionsCollectionChanged();
        }

        private void UpdateOnAnatomicRegionsCollectionChanged()
        {
            // Maps each region's LogicalName back to its classic string, so an emptied collection
            // gives an empty list.
            ClassicRegions = AnatomicRegions.Select(anatomicRegion => AnatomicRegion.EnumToClassicRegion(anatomicRegion.LogicalName)).ToList();
            RaisePropertyChanged(() => ClassicRegions);
            // AnatomicRegionString is derived from ClassicRegions, so it has to be re-announced
            // whenever ClassicRegions changes.
            RaisePropertyChanged(() => AnatomicRegionString);
        }

        public bool IsModified()
        {
            // Either part is enough. A description of "caries" with no regions counts as modified,
            // while a whitespace-only description depends only on the region string.
            return !string.IsNullOrWhiteSpace(AnatomicRegionString) || !string.IsNullOrWhiteSpace(Description);
        }
        #endregion Updating
    }
}
