/*
 * Adapts a settings category configuration into a page that a settings shell can host. The
 * configuration's factory builds the view lazily and receives this object, so the view can report
 * edits through UpdateState and reach the settings gateway. Save and Reset hand the view back to
 * the configuration, then mark the page unmodified and valid. Modification and validity are held
 * privately and published through property change notifications.
 */
using System;
using System.ComponentModel;
using System.Windows;
using VelnoLin.Resources.Properties;
using VelnoLin.Shell.Contracts.Settings;
using Evvovik.Api.Planning.V3.Configuration;
using Evvovik.Api.Planning.V3.Runtime.Settings;

namespace Evvovik.Api.Planning.V3.Internal.Settings
{
    internal class WrappingSettingsContent : IContent, INotifyPropertyChanged, ISettingsHostStub
    {
        private readonly ISettingsGateway _settingsGateway;
        private readonly SettingsCategoryConfiguration _settingsCategoryConfiguration;
        private readonly Lazy<UIElement> _view;
        private bool _isModified;
        private bool _isValid;

        public WrappingSettingsContent(ISettingsGateway settingsGateway, SettingsCategoryConfiguration settingsCategoryConfiguration)
        {
            _settingsCategoryConfiguration = settingsCategoryConfiguration;
            _settingsGateway = settingsGateway;
            // The view is built on first use of View, Save or Reset. Passing this lets the view
            // call UpdateState and read SettingsGateway.
            _view = new Lazy<UIElement>(() => settingsCategoryConfiguration.ViewFactory(this));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public object View
        {
            get { return _view.Value; }
        }

        public bool IsModified
        {
            get { return _isModified; }
            // This setter and the setters below throw, so state changes only through UpdateState.
            set
            {
                throw new InvalidOperationException();
            }
        }

        public bool IsValid
        {
            get { return _isValid; }
            set
            {
                throw new InvalidOperationException();
            }
        }

        public string ValidationError
        {
            // The message follows validity: null while valid, otherwise the shared not-valid
            // message.
            get { return _isValid ? null : BasicResources.ConfigurationNotValid; }
            set
            {
                throw new InvalidOperationException();
            }
        }

        public bool IsRestartRequired
        {
            get
            {
                return false;
            }
            set
            {
                throw new InvalidOperationException();
            }
        }

        public void Save()
        {
            _settingsCategoryConfiguration.GetSettingsForStorage(_view.Value);
            UpdateState(false, true);
        }

        public void Reset()
        {
            _settingsCategoryConfiguration.OnSettingsLoaded(_view.Value);
            UpdateState(false, true);
        }

        /// <summary>
        /// Each field is set before its notification, so handlers that read IsModified or IsValid
        /// see the new value. ValidationError reflects IsValid on its next read.
        /// </summary>
        public void UpdateState(bool isModified, bool isValid)
        {
            _isModified = isModified;
            RaisePropertyChanged("IsModified");

            _isValid = isValid;
            RaisePropertyChanged("IsValid");
        }

        /// <summary>
        /// The add-on's configuration has no step for closing; its view is kept for the next opening.
        /// </summary>
        public void Close()
        {
        }

        public ISettingsGateway SettingsGateway
        {
            get { return _settingsGateway; }
        }

        private void RaisePropertyChanged(string propertyName)
        {
            // The null check skips raising when no handler is subscribed.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
