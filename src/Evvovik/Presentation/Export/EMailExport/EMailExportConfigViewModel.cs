/*
 * Binds the e-mail settings of the config model to a view. Each setter writes through to
 * Model.EMailExportConfigOptions, flags Model.Content as modified and raises its own change
 * notification. Model and its Content therefore have to be set before any bound property is read
 * or written. Any PropertyChanged event from the model refreshes the default profile selection and
 * the profile list, for example after LoadProfileList swaps in a new list.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using Evvovik.Presentation.Export.Configuration;
using Evvovik.Presentation.Export.EMailExport.Contracts;
using VelnoLin.Presentation.Common;
using Evvovik.Presentation.Export.Util;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Settings;

namespace Evvovik.Presentation.Export.EMailExport
{
    public class EMailExportConfigViewModel : ViewModelBase, IEMailExportConfigViewModel
    {
        #region EMailExportConfigModel Model

        private IEMailExportConfigModel _emailExportConfigModel;

        public IEMailExportConfigModel Model
        {
            get { return _emailExportConfigModel; }
            set
            {
                // The handler is removed from the previous model, so a replaced model can no
                // longer trigger refreshes here.
                if (_emailExportConfigModel != null)
                {
                    _emailExportConfigModel.PropertyChanged -= OnProfileListPropertyChanged;
                }
                _emailExportConfigModel = value;
                _emailExportConfigModel.PropertyChanged += OnProfileListPropertyChanged;
            }
        }

        #endregion

        #region ProfileList

        public ObservableCollection<OutputProfile> ProfileList
        {
            get
            {
                // Reads through to the model on every access, so after a reload the view gets the
                // new collection once ProfileList is raised.
                return Model.ExportProfilesConfigOptions.OutputProfiles;
            }
        }
        #endregion

        public OutputProfile SelectedDefaultProfile
        {
            get
            {
                return Model.EMailExportConfigOptions.DefaultOutputProfile;
            }
            set
            {
                Model.EMailExportConfigOptions.DefaultOutputProfile = value;
                // Marks the settings content as having unsaved edits. The same step follows in
                // each setter below.
                Model.Content.IsModified = true;
                RaisePropertyChanged(()=>SelectedDefaultProfile);
            }
        }

        public bool Mapi
        {
            get { return Model.EMailExportConfigOptions.Mapi; }
            set
            {
                Model.EMailExportConfigOptions.Mapi = value;
                Model.Content.IsModified = true;
                RaisePropertyChanged(() => Mapi);
                // EnableSmtpSettings is derived from Mapi, so it must be raised too, or the SMTP
                // fields would keep their old enabled state.
                RaisePropertyChanged(() => EnableSmtpSettings);
            }
        }

        public string Server
        {
            get { return Model.EMailExportConfigOptions.Server; }
            set
            {
                Model.EMailExportConfigOptions.Server = value;
                Model.Content.IsModified = true;
                RaisePropertyChanged(() => Server);
            }
        }

        public string Port
        {
            get { return Model.EMailExportConfigOptions.Port; }
            set
            {
                Model.EMailExportConfigOptions.Port = value;
                Model.Content.IsModified = true;
                RaisePropertyChanged(() => Port);
            }
        }

        public string UserName
        {
            get { return Model.EMailExportConfigOptions.UserName; }
            set
            {
                Model.EMailExportConfigOptions.UserName = value;
                Model.Content.IsModified = true;
                RaisePropertyChanged(() => UserName);
            }
        }

        public string Password
        {
            get { return Model.EMailExportConfigOptions.Password; }
            set
            {
                Model.EMailExportConfigOptions.Password = value;
                Model.Content.IsModified = true;
                RaisePropertyChanged(() => Password);
            }
        }

        /// <summary>
        /// This is the inverse of Mapi: with Mapi true the SMTP fields are disabled, and with Mapi
        /// false they are enabled.
        /// </summary>
        public bool EnableSmtpSettings
        {
            get { return !Mapi; }
        }

        /// <summary>
        /// Both properties are raised whatever the event's property name is, including the empty
        /// name sent by LoadProfileList.
        /// </summary>
        private void OnProfileListPropertyChanged(object sender, PropertyChangedEventArgs e)
        {  
           RaisePropertyChanged(() => SelectedDefaultProfile);
           RaisePropertyChanged(()=>ProfileList);
        }
    }
}
