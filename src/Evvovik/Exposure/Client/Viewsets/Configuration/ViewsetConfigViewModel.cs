using System;
using System.Collections.Generic;
using System.ComponentModel;
using VelnoLin.Presentation.Common;
using VelnoLin.Tools;

namespace Evvovik.Exposure.Client.Viewsets.Configuration
{
    /// <summary>
    /// The settings page of the viewset exposures: the countdown before each exposure, whether the sensor guidance is
    /// shown, and the sensor holder system. The values are the settings adapter's shared ones; changing one marks the
    /// page modified, and saving the page stores them.
    /// </summary>
    public class ViewsetConfigViewModel : ViewModelBase
    {
        private readonly SettingsAdapter _settingsAdapter;

        public ViewsetConfigViewModel(SettingsAdapter settingsAdapter)
        {
            _settingsAdapter = settingsAdapter;
            SettingsAdapter.StaticPropertyChanged += HandleStaticPropertyChanged;
        }

        public int MinimumExposureCountdownInSeconds => SettingsAdapter.MinimumExposureCountdownInSeconds;

        public int MaximumExposureCountdownInSeconds => SettingsAdapter.MaximumExposureCountdownInSeconds;

        public IEnumerable<SensorHolderSystem> SensorHolderSystems => (SensorHolderSystem[])Enum.GetValues(typeof(SensorHolderSystem));

        public int? ExposureCountdownInSeconds
        {
            get => SettingsAdapter.ExposureCountdownInSeconds;
            set => _settingsAdapter.SetExposureCountdownInSeconds(value);
        }

        public bool ShowSensorGuidance
        {
            get => SettingsAdapter.ShowSensorGuidance;
            set => _settingsAdapter.SetShowSensorGuidance(value);
        }

        public SensorHolderSystem SensorHolderSystem
        {
            get => SettingsAdapter.SensorHolderSystem;
            set => _settingsAdapter.SetSensorHolderSystem(value);
        }

        private void HandleStaticPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
        }

        protected override void Dispose(bool isDisposing)
        {
            SettingsAdapter.StaticPropertyChanged -= HandleStaticPropertyChanged;
            base.Dispose(isDisposing);
        }
    }
}
