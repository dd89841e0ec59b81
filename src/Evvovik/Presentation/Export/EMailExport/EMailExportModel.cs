/*
 * Drives the e-mail export. It mirrors the default e-mail output profile into Anonymize and
 * ExportFormat, and ShowExport opens the export and options views through the layout manager. On
 * export or cancel it closes those views and, for an export, hands a payload to the workflow
 * manager. Settings are read in the constructor and again whenever either configuration model
 * reports a change of its options property. The two view fields are the state shared between
 * ShowExport and the closing paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evvovik.Presentation.Export.Configuration;
using Evvovik.Presentation.Export.EMailExport.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Shell.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Messaging.Email.Contracts;
using Evvovik.Export.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.Export;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Presentation.Export.EMailExport
{
    public partial class EMailExportModel : NotifyPropertyChangedBase, IEMailExportModel
    {
        private readonly IExportModel _exportModel;
        private readonly ILayoutManager _layoutManager;
        private readonly IExportProfilesConfigModel _exportProfilesConfigModel;
        private readonly IEMailExportConfigModel _emailExportConfigModel;
        private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;

        private readonly IWorkflowManager _workflowManager;
        private readonly IMapiEmailService _mapiEmailService;

        private bool _anonymize;
        private CodecFileFormat _exportFormat;

        /// <summary>
        /// ShowExport sets these and CleanUpViews clears them; null means the view is not in the
        /// layout.
        /// </summary>
        private LayoutableView _emailExportView;
        private LayoutableView _exportOptionsView;

        public EMailExportModel(IExportModel exportModel,
                                IWorkflowManager workflowManager, 
                                ILayoutManager layoutManager, 
                                IEMailExportConfigModel emailExportConfigModel, 
                                IExportProfilesConfigModel exportProfilesConfigModel,
                                INotifyPropertyChangedListener notifyPropertyChangedListener,
                                IMapiEmailService mapiEmailService)
        {
            _mapiEmailService = mapiEmailService;
            _workflowManager = workflowManager;
            _exportModel = exportModel;
            _layoutManager = layoutManager;

            _emailExportConfigModel = emailExportConfigModel;
            _exportProfilesConfigModel = exportProfilesConfigModel;
            _notifyPropertyChangedListener = notifyPropertyChangedListener;

            // This runs before the listeners are attached, so the properties start from the
            // current default profile. With no default profile they stay false and null, and a
            // format GUID with no match makes construction throw.
            UpdateFromSettings();

            // The handler property is read, combined with LoadProfileList and written back, so a
            // profile list reload also refreshes the e-mail settings model's list.
            _exportProfilesConfigModel.ReloadProfileListEventHandler += _emailExportConfigModel.LoadProfileList;

            // Any change of the options property on either configuration model re-runs
            // UpdateFromSettings, which can also throw from inside that notification.
            _notifyPropertyChangedListener.Attach<IEMailExportConfigModel, EMailExportConfiguration>
                (_emailExportConfigModel, i => i.EMailExportConfigOptions,
                UpdateFromSettings);

            _notifyPropertyChangedListener.Attach<IExportProfilesConfigModel, ExportProfilesConfiguration>
                (_exportProfilesConfigModel, i => i.ExportProfilesConfigOptions,
                UpdateFromSettings);
        }

        public CodecFileFormat ExportFormat 
        { 
            get
            {
                return _exportFormat;
            }
            // The setter is private: only UpdateFromSettings sets the format, from the default
            // profile's GUID, so callers through the interface can only read it.
            private set
            {
                _exportFormat = value;
                RaisePropertyChanged(() => ExportFormat);
            }
        }

        public bool Anonymize 
        { 
            get 
            {
                return _anonymize;
            }
            set 
            {
                _anonymize = value;
                RaisePropertyChanged(() => Anonymize);
            }
        }

        public void ShowExport()
        {
            // Like UpdateFromSettings, a missing default profile leaves the current value untouched.
            var profile = _emailExportConfigModel.EMailExportConfigOptions.DefaultOutputProfile;
            if (profile != null)
            {
                Anonymize = profile.Anonymize;
            }

            // When a default profile exists, each opening starts from its Anonymize value rather
            // than the last choice. Both views get this model and the same help entry.
            _emailExportView =
              _layoutManager.CreateLayoutableView<IEMailExportView, IEMailExportViewModel, IEMailExportModel>(
                ContextCategory.EmailExport, this);
            _emailExportView.RegisterContextHelp(Help.HelpFilename, Resources.HelpTitle, "");
            _layoutManager.RegisterView(_emailExportView);

            _exportOptionsView =
              _layoutManager.CreateLayoutableView<IEMailExportOptionsView, IEMailExportOptionsViewModel, IEMailExportModel>(
                ContextCategory.EmailExportOptions, this);
            _exportOptionsView.RegisterContextHelp(Help.HelpFilename, Resources.HelpTitle, "");
            _layoutManager.RegisterView(_exportOptionsView);
        }

        public void PerformExport(IList<IRasterImageExportItem> exportItems)
        {
            // The views are removed and the export overview is shown before the workflow step
            // runs, so the dialog closes even when the step is refused.
            EndInteraction(true);

            // The payload carries the current Anonymize and ExportFormat; the remaining arguments
            // are fixed empty strings and false.
            var payload = new EMailExportPayload(exportItems, Anonymize,
                      ExportFormat, "", "", "", false, false);

            // When the workflow manager refuses this payload, nothing is exported and this method
            // gives no message.
            if (_workflowManager.CanPerformWorkflowStep<EMailExportWorkflowStep, EMailExportPayload>(payload))
            {
                _workflowManager.PerformWorkflowStep<EMailExportWorkflowStep, EMailExportPayload>(payload);
            }
        }

        public void CancelExport(bool navigateBack)
        {
            EndInteraction(navigateBack);
        }

        public bool CanExport()
        {
            // This checks only the step type, with no payload; PerformExport checks again with its
            // payload.
            return _workflowManager.CanPerformWorkflowStep<EMailExportWorkflowStep>();
        }

        public bool IsOutlookInstalled()
        {
          return _mapiEmailService.IsOutlookProfileConfigured();
        }

        /// <summary>
        /// Closes both views; with navigateBack the export overview is shown again.
        /// </summary>
        private void EndInteraction(bool navigateBack)
        {
            CleanUpViews();

            if (navigateBack)
            {
                _exportModel.ShowExportView();
            }
        }

        /// <summary>
        /// Takes both views of the dialog out of the layout, if they are registered.
        /// </summary>
        private void CleanUpViews()
        {
            if (_emailExportView != null)
            {
                _layoutManager.UnregisterView(_emailExportView);
                // Nulling each field makes a repeated call skip that view, so a later cancel does
                // not unregister it again.
                _emailExportView = null;
            }
            if (_exportOptionsView != null)
            {
                _layoutManager.UnregisterView(_exportOptionsView);
                _exportOptionsView = null;
            }
        }

        private void UpdateFromSettings()
        {
            var profile = _emailExportConfigModel.EMailExportConfigOptions.DefaultOutputProfile;
            // With no default profile, both properties keep their current values.
            if (profile == null)
            {
                return;
            }

            Anonymize = profile.Anonymize;
            // SingleOrDefault yields null when no export format has the profile's GUID as key, and
            // throws if more than one does. A null is assigned and announced before the exception
            // below.
            ExportFormat = _exportProfilesConfigModel.ExportFormats.SingleOrDefault(t => t.Key == profile.ExportFormatGuid);

            if (ExportFormat == null)
                throw new Exception("Wrong configuration");
        }
    }
}
