using System;
using System.ComponentModel;
using System.Windows.Controls;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Shell.Contracts.Layout;

namespace VelnoLin.Shell.Layout
{
    /// <summary>
    /// Base of the views the dock host shows docked, auto-hidden or floating. Their sizes and state
    /// live in a <see cref="DockableViewConfiguration"/> per view id: restored from the layout when
    /// the view is registered, written to the station-specific layout when it is saved.
    /// </summary>
    public abstract class DockAbleView : UserControl, IDockAbleViewCharacteristics, INotifyPropertyChanged
    {
        private DockableViewConfiguration _config;

        protected DockAbleView()
        {
            _config = GetDefaultViewConfig();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The view model, kept as the DataContext.
        /// </summary>
        public object ViewModel
        {
            get => DataContext;
            set => DataContext = value;
        }

        /// <summary>
        /// The configuration store of the layouts.
        /// </summary>
        protected abstract IFenterixCategorizedConfiguration CategorizedConfiguration { get; }

        /// <summary>
        /// The layout entry of a view type is found by this id.
        /// </summary>
        public virtual string Id => GetType().FullName;

        public abstract string ViewTitle { get; }

        public virtual bool RemainVisibleInFullscreenMode => false;

        public virtual Uri PreviewUri => null;

        public virtual ScrollBarVisibility VerticalScrollBarVisibility => ScrollBarVisibility.Auto;

        public bool IsDockAble { get => _config.IsDockAble; set => Set(() => _config.IsDockAble = value, nameof(IsDockAble)); }

        public bool IsFloatAble { get => _config.IsFloatAble; set => Set(() => _config.IsFloatAble = value, nameof(IsFloatAble)); }

        public bool IsActive { get => _config.IsActive; set => Set(() => _config.IsActive = value, nameof(IsActive)); }

        public bool IsPanelResizeAble => _config.IsPanelResizeAble;

        public bool IsWindowResizeAble => _config.IsWindowResizeAble;

        public DockAbleViewState CurrentState { get => _config.CurrentState; set => Set(() => _config.CurrentState = value, nameof(CurrentState)); }

        public double CurrentWidth { get => _config.CurrentWidth; set => Set(() => _config.CurrentWidth = value, nameof(CurrentWidth)); }

        public double CurrentHeight { get => _config.CurrentHeight; set => Set(() => _config.CurrentHeight = value, nameof(CurrentHeight)); }

        public double DockedMinWidth { get => _config.DockedMinWidth; set => Set(() => _config.DockedMinWidth = value, nameof(DockedMinWidth)); }

        public double DockedMaxWidth { get => _config.DockedMaxWidth; set => Set(() => _config.DockedMaxWidth = value, nameof(DockedMaxWidth)); }

        public double DockedMinHeight { get => _config.DockedMinHeight; set => Set(() => _config.DockedMinHeight = value, nameof(DockedMinHeight)); }

        public double DockedMaxHeight { get => _config.DockedMaxHeight; set => Set(() => _config.DockedMaxHeight = value, nameof(DockedMaxHeight)); }

        public double FloatingWidth { get => _config.FloatingWindowWidth; set => Set(() => _config.FloatingWindowWidth = value, nameof(FloatingWidth)); }

        public double FloatingHeight { get => _config.FloatingWindowHeigth; set => Set(() => _config.FloatingWindowHeigth = value, nameof(FloatingHeight)); }

        public double FloatingMinWidth { get => _config.FloatingMinWidth; set => Set(() => _config.FloatingMinWidth = value, nameof(FloatingMinWidth)); }

        public double FloatingMaxWidth { get => _config.FloatingMaxWidth; set => Set(() => _config.FloatingMaxWidth = value, nameof(FloatingMaxWidth)); }

        public int FloatingMinHeight { get => _config.FloatingMinHeight; set => Set(() => _config.FloatingMinHeight = value, nameof(FloatingMinHeight)); }

        public int FloatingMaxHeight { get => _config.FloatingMaxHeight; set => Set(() => _config.FloatingMaxHeight = value, nameof(FloatingMaxHeight)); }

        public double FloatingWindowLeft { get => _config.FloatingWindowLeft; set => Set(() => _config.FloatingWindowLeft = value, nameof(FloatingWindowLeft)); }

        public double FloatingWindowTop { get => _config.FloatingWindowTop; set => Set(() => _config.FloatingWindowTop = value, nameof(FloatingWindowTop)); }

        /// <summary>
        /// Negative and NaN sizes are not stored.
        /// </summary>
        public void SetSize(double width, double height)
        {
            if (width >= 0)
                CurrentWidth = width;
            if (height >= 0)
                CurrentHeight = height;
        }

        public void SetWindowSize(double width, double height, double windowWidth, double windowHeight)
        {
            FloatingHeight = windowHeight;
            FloatingWidth = windowWidth;
            SetSize(width, height);
        }

        /// <summary>
        /// Takes the station-specific entry of this view, else the global one; without either the
        /// defaults are added to the global layout.
        /// </summary>
        public virtual void OnRegistered()
        {
            var layoutConfig = CategorizedConfiguration.LoadStationSpecificConfigurationFor<LayoutConfiguration>();
            if (!layoutConfig.Configurations.Exists(e => e.Id == Id))
                layoutConfig = CategorizedConfiguration.LoadGlobalConfigurationFor<LayoutConfiguration>();

            var config = layoutConfig.Configurations.Find(e => e.Id == Id);
            if (config == null)
            {
                config = GetDefaultViewConfig();
                layoutConfig.Configurations.Add(config);
                CategorizedConfiguration.StoreGlobalConfigurationFor(layoutConfig);
            }

            _config = config;
            NotifyPropertyChanged(string.Empty);
        }

        public virtual void OnUnregistered(bool saveConfiguration)
        {
            if (saveConfiguration)
                SaveLayout();
        }

        /// <summary>
        /// Writes this view's entry into the station-specific layout.
        /// </summary>
        protected void SaveLayout()
        {
            var layoutConfig = CategorizedConfiguration.LoadStationSpecificConfigurationFor<LayoutConfiguration>();
            layoutConfig.Configurations.RemoveAll(e => e.Id == Id);
            layoutConfig.Configurations.Add(_config);
            CategorizedConfiguration.StoreStationSpecificConfigurationFor(layoutConfig);
        }

        /// <summary>
        /// The entry a view starts with: docked, resizable, floatable.
        /// </summary>
        protected virtual DockableViewConfiguration GetDefaultViewConfig()
        {
            return new DockableViewConfiguration
            {
                Id = Id,
                CurrentState = DockAbleViewState.Docked,
                IsDockAble = true,
                IsFloatAble = true,
                IsPanelResizeAble = true,
                IsWindowResizeAble = true,
                CurrentWidth = 250,
                CurrentHeight = 300,
                DockedMinWidth = 20,
                DockedMaxWidth = 1400,
                DockedMinHeight = 20,
                DockedMaxHeight = 1400,
                FloatingMinWidth = 20,
                FloatingMaxWidth = 1400,
                FloatingMinHeight = 20,
                FloatingMaxHeight = 1400,
                FloatingWindowWidth = 250,
                FloatingWindowHeigth = 300,
                FloatingWindowLeft = double.MaxValue,
                FloatingWindowTop = double.MaxValue
            };
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void Set(Action assign, string propertyName)
        {
            assign();
            NotifyPropertyChanged(propertyName);
        }
    }
}
