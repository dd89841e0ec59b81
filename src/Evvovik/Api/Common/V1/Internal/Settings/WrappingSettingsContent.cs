/*
 * Adapts an add-on's SettingsCategoryConfiguration to the settings explorer's content contract.
 * The view comes from the configuration's ViewFactory: it is built on first access and reused
 * after that. Save and Reset hand the view to the configuration, then mark the content as
 * unmodified and valid. Modified and valid states change only through UpdateState, which raises
 * PropertyChanged for each; the interface setters throw InvalidOperationException.
 */
using System;
using System.ComponentModel;
using System.Windows;
using VelnoLin.Resources.Properties;
using VelnoLin.Shell.Contracts.Settings;
using Evvovik.Api.Common.V1.Settings;
using Evvovik.Sidexis.Business.Common.Contracts.Settings;

namespace Evvovik.Api.Common.V1.Internal.Settings
{
    internal class WrappingSettingsContent : IContent, INotifyPropertyChanged, ISettingsContentController
    {
        private readonly ISettingsExplorerController _settingsExplorerController;
        private readonly SettingsCategoryConfiguration _settingsCategoryConfiguration;
        private readonly Lazy<UIElement> _view;
        private bool _isModified;
        /// <summary>
        /// Starts false, so until UpdateState, Save or Reset runs, IsValid is false and
        /// ValidationError returns the not-valid text.
        /// </summary>
        private bool _isValid;

        public WrappingSettingsContent(ISettingsExplorerController settingsExplorerController, SettingsCategoryConfiguration settingsCategoryConfiguration)
        {
            _settingsExplorerController = settingsExplorerController;
            _settingsCategoryConfiguration = settingsCategoryConfiguration;
            // The factory gets this instance as its controller, so the view can report its state
            // through UpdateState and can call SaveIfModifiedAndClose.
            _view = new Lazy<UIElement>(() => settingsCategoryConfiguration.ViewFactory(this));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public object View
        {
            get
            {
                return _view.Value;
            }
        }

        public bool IsModified
        {
            get
            {
                return _isModified;
            }
            set
            {
                throw new InvalidOperationException();
            }
        }

        public bool IsValid
        {
            get
            {
                return _isValid;
            }
            set
            {
                throw new InvalidOperationException();
            }
        }

        public string ValidationError
        {
            get
            {
                if (!_isValid)
                {
                    return BasicResources.ConfigurationNotValid;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                throw new InvalidOperationException();
            }
        }

        public bool IsRestartRequired
        {
            get
            {
                // Always false: changes made here never ask for a restart.
                return false;
            }
            set
            {
                throw new InvalidOperationException();
            }
        }

        public void Save()
        {
            // Reading _view.Value creates the view if it was never shown, so Save works even
            // before the page was opened.
            _settingsCategoryConfiguration.GetSettingsForStorage(_view.Value);
            UpdateState(false, true);
        }

        public void Reset()
        {
            _settingsCategoryConfiguration.OnSettingsLoaded(_view.Value);
            UpdateState(false, true);
        }

        public void UpdateState(bool isModified, bool isValid)
        {
            // Sets modified before valid and raises an event after each, so a listener reacting to
            // IsModified still sees the old IsValid.
            _isModified = isModified;
            RaisePropertyChanged("IsModified");
            _isValid = isValid;
            RaisePropertyChanged("IsValid");
        }

        public void SaveIfModifiedAndClose()
        {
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
            // The handler is copied first, so an unsubscribe on another thread between the check
            // and the call cannot make the invoke hit null.
            var tempEvent = PropertyChanged;
            if (tempEvent != null)
            {
                tempEvent.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
