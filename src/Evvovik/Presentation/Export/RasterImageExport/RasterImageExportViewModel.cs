/*
 * Drives the raster image export dialog. It owns an item chooser, decides when export may be
 * confirmed and what the confirm button's tooltip says, and passes the chosen items to the shared
 * export model. Three sources affect confirmation: the model's export directory, the chooser
 * finishing its load, and the chosen items collection. Each one refreshes both the command's
 * enabled state and the tooltip. When the model reports that the export finished, the chooser is
 * cleaned up, unhooked and dropped, and confirming is disabled from then on.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using Evvovik.Presentation.Export.RasterImageExport.Contracts;
using Evvovik.Presentation.Export.Util;
using RI = Evvovik.Export.Resources.Properties;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Presentation.Export.RasterImageExport
{
    /// <summary>
    ///     View model for RasterImageExport
    /// </summary>
    public class RasterImageExportViewModel : ViewModelBase
    {
        private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;
        private readonly Func<IProgressSequence> _progressSequenceFactory;
        private readonly IExportableImageViewProvider _exportableImageViewProvider;
        private IRasterImageExportModel _rasterImageExportModel;
        private readonly IWorkflowManager _workflowManager;

        public RasterImageExportViewModel(IRasterImageExportModel rasterImageExportModel,
            INotifyPropertyChangedListener notifyPropertyChangedListener,
            Func<IProgressSequence> progressSequenceFactory,
            IExportableImageViewProvider exportableImageViewProvider,
            IWorkflowManager workflowManager)
        {
            _rasterImageExportModel = rasterImageExportModel;
            _workflowManager = workflowManager;
            _exportableImageViewProvider = exportableImageViewProvider;
            _notifyPropertyChangedListener = notifyPropertyChangedListener;
            _progressSequenceFactory = progressSequenceFactory;

            ConfirmExportCommand = new FenterixUICommand((cmd => DoConfirmExport()), (cmd => CanConfirmExport()));
            // Cancel is always enabled and passes true to CancelExport, whereas
            // RasterImageExportPlugin.CancelExport passes false.
            CancelExportCommand = new FenterixUICommand((cmd => _rasterImageExportModel.CancelExport(true)), cmd => true);
            Initialize();
        }

        public ExportItemChooserViewModel ExportItemChooserViewModel { get; private set; }

        public IFenterixUICommand ConfirmExportCommand { get; private set; }

        public IFenterixUICommand CancelExportCommand { get; private set; }

        /// <summary>
        /// Messages are chosen by priority: loading still running, then an empty selection, then
        /// the model's directory error, then the default text. For example, with a chooser that
        /// finished loading, two chosen items and an unset directory, the directory error is shown.
        /// Without a chooser only the last two steps apply.
        /// </summary>
        public string ConfirmButtonTooltip
        {
            get
            {
                if (ExportItemChooserViewModel != null)
                {
                    if (!ExportItemChooserViewModel.IsLoadingFinished)
                    {
                        return RI.Resources.ExportInProgress;
                    }
                    if (!ExportItemChooserViewModel.ChosenExportItems.Any())
                    {
                        return RI.Resources.NoExportItemsSelected;
                    }
                }
                return _rasterImageExportModel.ExportDirectoyErrorResource() ?? RI.Resources.ExportButtonTooltip;
            }
        }

        #region Private methods

        private void OnExportFinished()
        {
            if (ExportItemChooserViewModel == null)
            {
                return;
            }

            // Listeners are detached before the property is cleared, because
            // DetachExportItemChooserViewModelListeners reaches the chooser through that property.
            ExportItemChooserViewModel.Cleanup();
            DetachExportItemChooserViewModelListeners();

            ExportItemChooserViewModel = null;
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Initialize()
        {
            _rasterImageExportModel.ExportFinished += OnExportFinished;
            // A directory change can turn the directory error on or off, so it updates both the
            // command and the tooltip.
            _notifyPropertyChangedListener.Attach(_rasterImageExportModel, i => i.ExportDirectory, () =>
            {
                ConfirmExportCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(() => ConfirmButtonTooltip);
            });

            // Unhooks any previous chooser so its events cannot reach this instance; during
            // construction the property is still null, so this returns at once.
            DetachExportItemChooserViewModelListeners();

            // Each chooser gets its own new property-change listener rather than the injected one.
            this.ExportItemChooserViewModel = new ExportItemChooserViewModel(_rasterImageExportModel, _progressSequenceFactory, new NotifyPropertyChangedListener(), _exportableImageViewProvider, _workflowManager);
            this.ExportItemChooserViewModel.ChosenExportItemsView.CollectionChanged += this.OnViewOnCollectionChanged;
            this.ExportItemChooserViewModel.LoadingFinished += this.OnExportItemChooserViewModelOnLoadingFinished;
            // Loading starts only after both handlers are attached, so a load-finished event
            // raised from within StartLoading is not missed.
            this.ExportItemChooserViewModel.StartLoading();
        }

        /// <summary>
        /// Removes the handlers that Initialize added; if the chosen items view is null, only the
        /// load-finished handler is removed.
        /// </summary>
        private void DetachExportItemChooserViewModelListeners()
        {
            if (this.ExportItemChooserViewModel == null)
            {
                return;
            }

            this.ExportItemChooserViewModel.LoadingFinished -= this.OnExportItemChooserViewModelOnLoadingFinished;

            if (this.ExportItemChooserViewModel.ChosenExportItemsView == null)
            {
                return;
            }

            this.ExportItemChooserViewModel.ChosenExportItemsView.CollectionChanged -= this.OnViewOnCollectionChanged;
        }

        private void OnExportItemChooserViewModelOnLoadingFinished()
        {
            this.RaisePropertyChanged(() => this.ConfirmButtonTooltip);
            this.ConfirmExportCommand.RaiseCanExecuteChanged();
        }

        private void OnViewOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            this.ConfirmExportCommand.RaiseCanExecuteChanged();
            this.RaisePropertyChanged(() => this.ConfirmButtonTooltip);
        }

        private bool CanConfirmExport()
        {
            // All three conditions must hold; a null chooser, for example after an export
            // finished, keeps the command disabled whatever the directory state.
            return this.ExportItemChooserViewModel != null && this.ExportItemChooserViewModel.CanExport() && _rasterImageExportModel.ExportDirectoyErrorResource() == null;
        }

        private void DoConfirmExport()
        {
            // Dereferences the chooser without a null check and relies on CanConfirmExport for
            // that. Items that are not IRasterImageExportItem are dropped by OfType, and the list
            // is built before it goes to the model.
            var exportItems = this.ExportItemChooserViewModel.ChosenExportItems.OfType<Evvovik.Sidexis.Business.Common.Contracts.Export.IRasterImageExportItem>().ToList();
            _rasterImageExportModel.ConfirmExport(exportItems);
        }
        #endregion
    }
}
