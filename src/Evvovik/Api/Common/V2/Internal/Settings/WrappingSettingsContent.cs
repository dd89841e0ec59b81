/*
 * Adapts a category configuration to the shell's settings content contract. The configuration's
 * ViewFactory creates the view lazily and receives this object as the controller that the view
 * reports through. The view reports edits through UpdateState, which raises the change
 * notifications the shell observes. The shell-facing setters all throw, because state flows only
 * from the view. Save and Reset pass the view to the configuration's storage or load callback,
 * then mark the content as unmodified and valid.
 */
using VelnoLin.Resources.Properties;
using VelnoLin.Shell.Contracts.Settings;
using Evvovik.Api.Common.V2.Settings;
using System;
using System.ComponentModel;
using System.Windows;
using Evvovik.Sidexis.Business.Common.Contracts.Settings;

namespace Evvovik.Api.Common.V2.Internal.Settings
{
    internal class WrappingSettingsContent : IContent, INotifyPropertyChanged, ISettingsContentController
    {
        private readonly ISettingsExplorerController _settingsExplorerController;
        private readonly SettingsCategoryConfiguration _settingsCategoryConfiguration;
        /// <summary>
        /// Lazy, so the view is built only once, on the first access through View, Save or Reset.
        /// </summary>
        private readonly Lazy<UIElement> _view;
        private bool _isModified;
        private bool _isValid;

        public WrappingSettingsContent(ISettingsExplorerController settingsExplorerController, SettingsCategoryConfiguration settingsCategoryConfiguration)
        {
            _settingsExplorerController = settingsExplorerController;
            _settingsCategoryConfiguration = settingsCategoryConfiguration;
            // Passing this lets the created view call UpdateState and SaveIfModifiedAndClose on
            // its own wrapper.
            _view = new Lazy<UIElement>(() => settingsCategoryConfiguration.ViewFactory(this));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public object View => _view.Value;

        public bool IsModified
        {
            get { return _isModified; }
            set { throw new InvalidOperationException(); } // IsModified should not been set by the consumer of this wrapper
        }

        public bool IsValid
        {
            get { return _isValid; }
            set { throw new InvalidOperationException(); } // IsValid should not been set by the consumer of this wrapper
        }

        public string ValidationError
        {
            // A message appears only while the content is invalid; valid content reports null.
            get { return _isValid ? null : BasicResources.ConfigurationNotValid; }
            set { throw new InvalidOperationException(); } // ValidationError should not been set by the consumer of this wrapper
        }

        public bool IsRestartRequired
        {
            get { return false; }
            set { throw new InvalidOperationException(); }
        }

        public void Save()
        {
            // The callback receives the view, and any value it returns is not used here.
            _settingsCategoryConfiguration.GetSettingsForStorage(_view.Value);
            UpdateState(false, true);
        }

        public void Reset()
        {
            _settingsCategoryConfiguration.OnSettingsLoaded(_view.Value);
            // After reloading, the state is reset the same way as after saving.
            UpdateState(false, true);
        }

        /// <summary>
        /// Each flag raises its own notification even when its value has not changed, IsModified
        /// first and then IsValid.
        /// </summary>
        public void UpdateState(bool isModified, bool isValid)
        {
            _isModified = isModified;
            RaisePropertyChanged("IsModified");

            _isValid = isValid;
            RaisePropertyChanged("IsValid");
        }

        public void SaveIfModifiedAndClose()
        {
            // Forwarded to the shared explorer controller that was passed in at construction.
            _settingsExplorerController.SaveIfModifiedAndClose();
        }


        /// <summary>

        /// The add-on's configuration has no step for closing; its view is kept for the next opening.

        /// </summary>

        public void Close()

        {

        }

        private void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
