using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.AnatomicRegion;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Fundamentals.UI.Controls.Odontogram.Model;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Resources.Properties;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Shell.Resources.Properties;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace VelnoLin.Shell.Widgets.MediaInfo
{
    /// <summary>
    /// Encapsulates logic of editing anatomic regions in a media info field.
    /// </summary>
    public class MediaInfoAnatomicRegionEditor : NotifyPropertyChangedBase
    {
        #region Private fields
        private readonly IMediaBaseModel _mediaRoot;

        private readonly ISiteManager _siteManager;

        private readonly IDialogService _dialogService;

        private readonly ILogger _logger;

        private readonly IMediaManager _mediaManager;

        private readonly IFenterixUICommand _openAnatomicRegionEditorCmd;

        private readonly IFenterixUICommand _closeAnatomicRegionEditorCmd;

        private readonly ObservableCollection<IAnatomicRegion> _editingAnatomicRegions;

        private readonly ObservableCollection<OdontogramAnatomicRegion> _mixedDentionRegions;

        private readonly ObservableCollection<OdontogramAnatomicRegion> _permanentDentionRegion;

        private readonly ObservableCollection<OdontogramAnatomicRegion> _selectedRegions;

        private bool _isEditingAnatomicRegions;

        private readonly OdontogramHelper _odontogramHelper;

        private readonly string _openAnatomicRegionToolTip;

        private readonly string _key;

        private string _name;
        #endregion

        #region Init
        public MediaInfoAnatomicRegionEditor(string key, IMediaBaseModel mediaRoot, ISiteManager siteManager, ILoggerService loggerService, IDialogService dialogService, IUIDispatcherContext dispatcherContext, IMediaManager mediaManager)
        {
            _editingAnatomicRegions = new ObservableCollection<IAnatomicRegion>();
            // true builds the mixed-dentition chart and false builds the permanent one. Both are
            // created once and never rebuilt.
            _mixedDentionRegions = new ObservableCollection<OdontogramAnatomicRegion>(OdontogramAnatomicReagionFactory.Create(true));
            _permanentDentionRegion = new ObservableCollection<OdontogramAnatomicRegion>(OdontogramAnatomicReagionFactory.Create(false));

            _selectedRegions = new ObservableCollection<OdontogramAnatomicRegion>();

            _mediaRoot = mediaRoot;
            _siteManager = siteManager;
            _dialogService = dialogService;
            _mediaManager = mediaManager;

            _logger = loggerService.GetLogger(GetType());

            // The guards make open and close mutually exclusive. SetIsEditingAnatomicRegions
            // raises CanExecuteChanged on both commands so the guards are re-evaluated.
            _openAnatomicRegionEditorCmd = new FenterixUICommand(HandleOpenAnatomicRegionEditor, arg => !IsEditingAnatomicRegions);
            _closeAnatomicRegionEditorCmd = new FenterixUICommand(HandleCloseAnatomicRegionEditor, arg => IsEditingAnatomicRegions);

            _openAnatomicRegionToolTip = WidgetResources.ToolTip_EnabledOpenAnatomicRegionEditor;

            _key = key;

            // This subscription is never removed in the code shown, so the media model keeps this
            // editor alive.
            _mediaRoot.PropertyChanged += MediaRootOnPropertyChanged;

            // The helper gets the same SelectedRegions and EditingAnatomicRegions instances that
            // the view binds to. Those collections are readonly and only cleared and refilled, so
            // the sync stays attached for the editor's lifetime.
            _odontogramHelper = new OdontogramHelper(SelectedRegions, EditingAnatomicRegions, dispatcherContext);

            _odontogramHelper.StartSync();
        }

        private void MediaRootOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only ClassicRegions matters here. A change made by this editor or from elsewhere
            // refreshes the displayed CSV through Value.
            if (propertyChangedEventArgs.PropertyName == nameof(_mediaRoot.ClassicRegions))
                RefreshAnatomicRegions();
        }
        #endregion

        #region Public properties
        /// <summary>
        /// The command to open the anatomic region editor.
        /// </summary>
        public IFenterixUICommand OpenAnatomicRegionEditorCommand => _openAnatomicRegionEditorCmd;

        /// <summary>
        /// The command to close the anatomic region editor.
        /// </summary>
        public IFenterixUICommand CloseAnatomicRegionEditorCommand => _closeAnatomicRegionEditorCmd;

        /// <summary>
        /// The anatomic region that are currently edited.
        /// </summary>
        public ObservableCollection<IAnatomicRegion> EditingAnatomicRegions => _editingAnatomicRegions;

        /// <summary>
        /// The mixed regions of the odontogram.
        /// </summary>
        public ObservableCollection<OdontogramAnatomicRegion> MixedDentionRegions => _mixedDentionRegions;

        /// <summary>
        /// The permanent dention regions of the odontogram.
        /// </summary>
        public ObservableCollection<OdontogramAnatomicRegion> PermanentDentionRegion => _permanentDentionRegion;

        /// <summary>
        /// The selected regions in the odontolam.
        /// </summary>
        public ObservableCollection<OdontogramAnatomicRegion> SelectedRegions => _selectedRegions;

        /// <summary>
        /// The helper for the odontogram.
        /// </summary>
        public OdontogramHelper OdontogramHelper => _odontogramHelper;

        /// <summary>
        /// The tooltip for opening the anatomic region editor.
        /// </summary>
        public string OpenAnatomicRegionToolTip => _openAnatomicRegionToolTip;

        /// <summary>
        /// The key of this entry.
        /// </summary>
        public string Key => _key;

        /// <summary>
        /// The value of this instance, which are the anatomic regions.
        /// </summary>
        public object Value
        {
            // This is recomputed on every read, and the tooth numbering follows the site's current
            // FDI setting.
            get { return _mediaRoot.ClassicRegions.ToLocalizedCsv(_siteManager.IsDentalChartFDI); }
        }

        /// <summary>
        /// The displayed name.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// Flag if the anatomic region editor is opened.
        /// </summary>
        public bool IsEditingAnatomicRegions
        {
            get
            {
                return _isEditingAnatomicRegions;
            }

            set
            {
                SetIsEditingAnatomicRegions(value);
            }
        }

        /// <summary>
        /// Refresh the anatomic regions.
        /// </summary>
        public void RefreshAnatomicRegions()
        {
            RaisePropertyChanged(nameof(Value));
        }

        /// <summary>
        /// Close the anatomic region editor.
        /// </summary>
        /// <param name="saveChanges">true to save the changes that have been made; otherwise - false.</param>
        private void HandleCloseAnatomicRegionEditor(object saveChanges)
        {
            // Declared outside the inner try so both catch blocks can restore the regions that
            // were on the item before the save started.
            ClassicRegionCollection previousAnatomicRegions = null;
            try
            {
                // Any argument that is not a boxed bool, including null, is treated as a discard.
                // The editor closes without saving.
                bool saveAnatomicRegions = saveChanges as bool? ?? false;
                // Captured before anything is changed. This is the value written back if saving
                // fails.
                previousAnatomicRegions = _mediaRoot.ClassicRegions;

                try
                {
                    // The editor is closed before saving. On a lock conflict or error it stays
                    // closed, and only the stored regions are rolled back.
                    IsEditingAnatomicRegions = false;

                    if (saveAnatomicRegions)
                    {
                        // The result is written, persisted, and announced to other stations in one
                        // step. Value is raised afterwards so the field shows the stored regions.
                        ModifyMediaClassicRegionsAndInformOtherStations(EditingAnatomicRegions.ToClassicRegionCollection());
                        RaisePropertyChanged(nameof(Value));
                    }
                }
                catch (LockException lockEx)
                {
                    // The rollback runs only when a save was attempted. Discarding never touched
                    // the item, so there is nothing to restore.
                    if (saveAnatomicRegions)
                        ModifyMediaClassicRegionsAndInformOtherStations(previousAnatomicRegions, resetPreviousAnatomicRegions: true);

                    // A lock conflict is reported under the info title with the lock-specific
                    // message built from the blocking locks. Other failures use the generic
                    // warning text.
                    TraceExecutionException(
                        BasicResources.InfoMessageTitle,
                        LockerDefinitions.CreateLockFailedMessage(lockEx.LockerValidationState, _mediaRoot.Guid, lockEx.BlockingLockInfos),
                        lockEx);
                }
                catch (Exception ex)
                {
                    // A rollback that throws here escapes this catch and is caught by the outer
                    // handler below, so it is still logged and shown.
                    if (saveAnatomicRegions)
                        ModifyMediaClassicRegionsAndInformOtherStations(previousAnatomicRegions, resetPreviousAnatomicRegions: true);

                    TraceExecutionException(ex);
                }
            }
            catch (Exception ex)
            {
                TraceExecutionException(ex);
            }
        }

        /// <summary>
        /// Applies regions to the media item, then persists and broadcasts them. With
        /// resetPreviousAnatomicRegions set, it only puts the in-memory value back: no Update and
        /// no notification, so a failed save is not announced to other stations.
        /// </summary>
        private void ModifyMediaClassicRegionsAndInformOtherStations(ClassicRegionCollection anatomicRegions, bool resetPreviousAnatomicRegions = false)
        {
            _mediaRoot.ClassicRegions = anatomicRegions;

            if (resetPreviousAnatomicRegions)
                return;

            _mediaRoot.Update();

            // A media item with no root node or patient sends a null patient Guid rather than
            // failing.
            _mediaManager.SendAnatomicRegionChangedNotification(
                _mediaRoot.Guid,
                _mediaRoot.RootNode?.Patient?.Guid,
                anatomicRegions
            );
        }

        /// <summary>
        /// Open the anatomic region editor.
        /// </summary>
        private void HandleOpenAnatomicRegionEditor(object arg)
        {
            try
            {
                // The flag is set before loading. If loading throws, the editor stays open with
                // the previous edit list, and the error is shown.
                IsEditingAnatomicRegions = true;

                var anatomicRegions = _mediaRoot.ClassicRegions.ToAnatomicRegions(_siteManager.IsDentalChartFDI);
                // The list is cleared and refilled in place rather than replaced, because the
                // helper and the bindings hold this instance.
                EditingAnatomicRegions.Clear();
                EditingAnatomicRegions.AddRange(anatomicRegions);
            }
            catch (Exception ex)
            {
                TraceExecutionException(ex);
            }
        }

        /// <summary>
        /// Set the flag if the anatomic region editor is opened.
        /// </summary>
        /// <param name="value">true, if the anatomic region editor is opened; otherwise - false.</param>
        private void SetIsEditingAnatomicRegions(bool value)
        {
            _isEditingAnatomicRegions = value;

            RaisePropertyChanged(nameof(IsEditingAnatomicRegions));

            // Both commands are notified, because each command's ability to run depends on this
            // same flag.
            OpenAnatomicRegionEditorCommand.RaiseCanExecuteChanged();
            CloseAnatomicRegionEditorCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Trace and log an exception thrown upon execting a command.
        /// </summary>
        /// <param name="exception">The exception that has been thrown.</param>
        /// <param name="commandMethodName">The method that caused to exception.</param>
        private void TraceExecutionException(string caption, string message, Exception exception, [CallerMemberName] string commandMethodName = null)
        {
            // The failure is logged as a warning with the caller's name from CallerMemberName,
            // then shown to the user in a dialog.
            _logger.Warn("An exception occurred upon execution of the method " + commandMethodName + ".", exception);
            _dialogService.ShowUserMessage(caption, message);
        }

        /// <summary>
        /// Trace and log an exception thrown upon execting a command.
        /// </summary>
        /// <param name="exception">The exception that has been thrown.</param>
        /// <param name="commandMethodName">The method that caused to exception.</param>
        private void TraceExecutionException(Exception exception, [CallerMemberName] string commandMethodName = null)
        {
            // The generic path wraps the exception message in the standard warning text and
            // forwards the original caller name, so the log names the command handler and not this
            // overload.
            TraceExecutionException(
                BasicResources.WarningMessageTitle,
                string.Format(BasicResources.WarningMessageOnError, exception.Message),
                exception,
                commandMethodName);
        }
        #endregion
    }
}
