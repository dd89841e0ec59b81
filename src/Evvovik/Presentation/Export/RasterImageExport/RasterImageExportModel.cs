/*
 * Drives the raster-image export dialog. It fills the folder, anonymization and format from the
 * station settings and the default output profile, and it registers two layout views when the
 * dialog opens. Confirming or cancelling notifies the ExportFinished subscribers, removes the
 * views and may go back to the general export view. Confirming also builds a payload from the
 * chosen items and the current choices, and passes it to the export workflow step if the workflow
 * manager accepts it. Settings are applied again whenever the profiles configuration changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Weak;
using Evvovik.Presentation.Export.Configuration;
using Evvovik.Presentation.Export.RasterImageExport.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Export;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Resources = Evvovik.Export.Resources.Properties.Resources;

namespace Evvovik.Presentation.Export.RasterImageExport
{
    public partial class RasterImageExportModel : NotifyPropertyChangedBase, IRasterImageExportModel
    {
        private readonly IExportModel _exportModel;
        private readonly ILayoutManager _layoutManager;
        private readonly IExportProfilesConfigModel _exportProfilesConfigModel;
        private readonly IRasterImageExportConfigModel _rasterImageConfigModel;
        private readonly IWorkflowManager _workflowManager;
        private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;
        private readonly Func<RasterImageExportView> _rasterImageExportViewFactory;
        private readonly Func<RasterImageExportOptionsView> _rasterImageExportOptionsViewFactory;
        private LayoutableView _rasterImageExportView;
        private LayoutableView _exportOptionsView;
        private string _exportDirectory;
        private bool _anonymize;
        private CodecFileFormat _exportFormat;
        /// <summary>
        /// Null until the first subscription, so EndInteraction checks it before invoking.
        /// </summary>
        private WeakMulticastDelegate _exportFinishedHandlers;

        public event Action ExportFinished
        {
            add { _exportFinishedHandlers = WeakMulticastDelegate.CombineUnique(_exportFinishedHandlers, value); }
            remove { _exportFinishedHandlers = WeakMulticastDelegate.Remove(_exportFinishedHandlers, value); }
        }

        public RasterImageExportModel(
            IExportModel exportModel,
            IWorkflowManager workflowManager,
            ILayoutManager layoutManager,
            IRasterImageExportConfigModel rasterImageExportConfigModel,
            IExportProfilesConfigModel exportProfilesConfigModel,
            INotifyPropertyChangedListener notifyPropertyChangedListener,
            Func<RasterImageExportView> rasterImageExportViewFactory,
            Func<RasterImageExportOptionsView> rasterImageExportOptionsViewFactory)
        {
            _rasterImageExportOptionsViewFactory = rasterImageExportOptionsViewFactory;
            _rasterImageExportViewFactory = rasterImageExportViewFactory;
            _exportModel = exportModel;
            _workflowManager = workflowManager;
            _layoutManager = layoutManager;
            _rasterImageConfigModel = rasterImageExportConfigModel;
            _exportProfilesConfigModel = exportProfilesConfigModel;
            _notifyPropertyChangedListener = notifyPropertyChangedListener;
            // The settings are applied before the listener is attached, so a bad configuration
            // throws out of the constructor itself.
            UpdateFromSettings();
            // ShowExport does not read the format, so the format is set only here and in this
            // change handler.
            _notifyPropertyChangedListener.Attach<IExportProfilesConfigModel, ExportProfilesConfiguration>(
                _exportProfilesConfigModel, i => i.ExportProfilesConfigOptions, UpdateFromSettings);
        }

        public CodecFileFormat ExportFormat
        {
            get
            {
                return _exportFormat;
            }
            // The format cannot be set from outside; it always comes from the default profile's
            // format key.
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

        public string ExportDirectory
        {
            get
            {
                return _exportDirectory;
            }
            set
            {
                _exportDirectory = value;
                RaisePropertyChanged(() => ExportDirectory);
            }
        }

        /// <summary>
        /// Returns the message resource for the first failed folder check, or null when the folder
        /// is present and writable.
        /// </summary>
        public string ExportDirectoyErrorResource()
        {
            // The checks stop at the first failure. For example, a folder that does not exist
            // returns ExportDirectoryNotExists, and its write permission is never tested.
            if (string.IsNullOrEmpty(ExportDirectory))
            {
                return Resources.ExportDirectoryNotSpecified;
            }
            if (!Directory.Exists(ExportDirectory))
            {
                return Resources.ExportDirectoryNotExists;
            }
            // This check is reached only for a non-empty path that exists.
            if (!ExportDirectory.HasWritePermissionOnDirectory())
            {
                return Resources.NoAccessRightsToExportDirectory;
            }
            return null;
        }

        /// <summary>
        /// Old views are removed before new ones are registered, so repeated calls do not leave
        /// extra views in the layout.
        /// </summary>
        public void ShowExport()
        {
            CleanUpViews();
            // Folder and anonymization are reset from settings each time the dialog opens, so
            // edits from an earlier session are dropped.
            ExportDirectory = _rasterImageConfigModel.ExportDirectory;
            // Each read of DefaultOutputProfile loads the global profile list again. It throws
            // when no profile matches.
            Anonymize = _rasterImageConfigModel.DefaultOutputProfile.Anonymize;

            // Each view is created new from its factory and kept in a field, so CleanUpViews can
            // unregister it later.
            _rasterImageExportView = new LayoutableView(_rasterImageExportViewFactory(), ContextCategory.ExportImages, null);
            _rasterImageExportView.RegisterContextHelp(Help.HelpFilename, Resources.HelpTitle, "");
            _layoutManager.RegisterView(_rasterImageExportView);

            _exportOptionsView = new LayoutableView(_rasterImageExportOptionsViewFactory(), ContextCategory.ExportImagesOptions, null);
            _exportOptionsView.RegisterContextHelp(Help.HelpFilename, Resources.HelpTitle, "");
            _layoutManager.RegisterView(_exportOptionsView);
        }

        public void ConfirmExport(IList<IRasterImageExportItem> exportItems)
        {
            // The views are closed before the step runs, even when the step is then refused.
            EndInteraction(true);

            // ExportFormat here is the value from the last settings update, because ShowExport
            // leaves it unchanged.
            RasterImageExportPayload payload = new RasterImageExportPayload(exportItems, Anonymize, ExportDirectory, ExportFormat, false);

            // When the step is refused, the export is dropped without any message.
            if (_workflowManager.CanPerformWorkflowStep<RasterImageExportWorkfowStep, RasterImageExportPayload>(payload))
            {
                _workflowManager.PerformWorkflowStep<RasterImageExportWorkfowStep, RasterImageExportPayload>(payload);
            }
        }

        /// <summary>
        /// With navigateBack false, the dialog only closes and the general export view is not
        /// shown. Confirming always passes true.
        /// </summary>
        public void CancelExport(bool navigateBack)
        {
            EndInteraction(navigateBack);
        }

        /// <summary>
        /// Finished handlers run before the views are removed.
        /// </summary>
        private void EndInteraction(bool navigateBack)
        {
            // With no subscribers the field is still null, and the views are simply removed.
            if (_exportFinishedHandlers != null)
            {
                _exportFinishedHandlers.InvokeSafe();
            }

            // The fields are null after this, so a second call does not unregister anything again.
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
            // The null checks let ShowExport and EndInteraction both call this without checking
            // whether views were ever registered.
            if (_rasterImageExportView != null)
            {
                _layoutManager.UnregisterView(_rasterImageExportView);
                _rasterImageExportView = null;
            }
            if (_exportOptionsView != null)
            {
                _layoutManager.UnregisterView(_exportOptionsView);
                _exportOptionsView = null;
            }
        }

        /// <summary>
        /// Runs on construction and on every profile-configuration change, and overwrites the
        /// user's current folder and anonymization choices.
        /// </summary>
        private void UpdateFromSettings()
        {
            // The profile is read once into a local, so anonymization and the format key come from
            // the same lookup and the profile list is loaded only once.
            OutputProfile profile = _rasterImageConfigModel.DefaultOutputProfile;
            Anonymize = profile.Anonymize;
            ExportDirectory = _rasterImageConfigModel.ExportDirectory;
            // The format comes from the default profile's format key; a missing key makes the
            // constructor or the change handler throw.
            ExportFormat = _exportProfilesConfigModel.ExportFormats.SingleOrDefault(t => t.Key == profile.ExportFormatGuid);

            // The setter has already stored null and raised PropertyChanged, so ExportFormat stays
            // null after the throw.
            if (ExportFormat == null)
            {
                throw new Exception("Wrong configuration");
            }
        }
    }
}
