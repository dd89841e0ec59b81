/*
 * Drives the e-mail export dialog. Setting Model builds a new ExportItemChooserViewModel, wires
 * its loading and selection events, and starts loading. Those events re-evaluate whether the
 * confirm command can run and refresh the confirm tooltip. Confirm sends the chosen raster image
 * items to Model.PerformExport, and Cancel calls Model.CancelExport(true).
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using Evvovik.Presentation.Export.EMailExport.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using Evvovik.Presentation.Export.Util;
using VelnoLin.Presentation.Common.Commands;
using Evvovik.Export.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.Export;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Presentation.Export.EMailExport
{
    public class EMailExportViewModel : ViewModelBase, IEMailExportViewModel
    {
        private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;
        private readonly Func<IProgressSequence> _progressSequenceFactory;
        private readonly IExportableImageViewProvider _exportableImageViewProvider;
        private readonly IWorkflowManager _workflowManager;

        public EMailExportViewModel(INotifyPropertyChangedListener notifyPropertyChangedListener, Func<IProgressSequence> progressSequenceFactory,
            IExportableImageViewProvider exportableImageViewProvider, IWorkflowManager workflowManager)
        {
            _workflowManager = workflowManager;
            _exportableImageViewProvider = exportableImageViewProvider;
            _notifyPropertyChangedListener = notifyPropertyChangedListener;
            _progressSequenceFactory = progressSequenceFactory;
            // The lambdas read ExportItemChooserViewModel when they run, so they always use the
            // chooser built for the current Model. Chosen items that are not
            // IRasterImageExportItem are filtered out.
            ConfirmExportCommand = new FenterixUICommand(cmd => Model.PerformExport(ExportItemChooserViewModel.ChosenExportItems.OfType<IRasterImageExportItem>().ToList()), cmd => ExportItemChooserViewModel.CanExport());
            // Cancel can always be executed.
            CancelExportCommand = new FenterixUICommand(cmd => Model.CancelExport(true), cmd => true);
        }

        #region ExportItemChooserViewModel

        public ExportItemChooserViewModel ExportItemChooserViewModel { get; private set; }

        public IFenterixUICommand ConfirmExportCommand { get; private set; }
        public IFenterixUICommand CancelExportCommand { get; private set; }

        public string ConfirmButtonTooltip
        {
            get
            {
                // The checks run in order: loading still in progress wins first, then an empty
                // selection, then the normal tooltip. For example, when loading is done but
                // nothing is chosen, the tooltip is NoExportItemsSelected.
                if (ExportItemChooserViewModel.IsLoadingFinished == false)
                {
                    return Resources.ExportInProgress;
                }
                if (ExportItemChooserViewModel.ChosenExportItems.Any() == false)
                {
                    return Resources.NoExportItemsSelected;
                }
                return Resources.ExportButtonTooltip;
            }
        }

        #endregion

        #region IEMailExportModel Model

        private IEMailExportModel _model;

        public IEMailExportModel Model
        {
            get { return _model; }
            set
            {
                _model = value;
                OnModelChanged();
            }
        }

        private void OnModelChanged()
        {
            // The old chooser's handlers are detached before it is replaced, so its events cannot
            // reach this view model.
            DetachExportItemChooserViewModelListeners();
            ExportItemChooserViewModel = new ExportItemChooserViewModel(_model, _progressSequenceFactory, _notifyPropertyChangedListener,
                _exportableImageViewProvider, _workflowManager);
            ExportItemChooserViewModel.ChosenExportItemsView.CollectionChanged += OnViewOnCollectionChanged;
            ExportItemChooserViewModel.LoadingFinished += OnExportItemChooserViewModelOnLoadingFinished;
            // Handlers are attached before StartLoading, so a LoadingFinished raised during
            // loading is still received.
            ExportItemChooserViewModel.StartLoading();
        }

        private void DetachExportItemChooserViewModelListeners()
        {
            if (ExportItemChooserViewModel == null)
            {
                return;
            }
            // LoadingFinished is detached first, so it is removed even when the view below turns
            // out to be null.
            ExportItemChooserViewModel.LoadingFinished -= OnExportItemChooserViewModelOnLoadingFinished;
            if (ExportItemChooserViewModel.ChosenExportItemsView == null)
            {
                return;
            }
            ExportItemChooserViewModel.ChosenExportItemsView.CollectionChanged -= OnViewOnCollectionChanged;
        }

        /// <summary>
        /// When loading ends, the tooltip loses its in-progress text and the confirm command may
        /// become executable.
        /// </summary>
        private void OnExportItemChooserViewModelOnLoadingFinished()
        {
            RaisePropertyChanged(() => ConfirmButtonTooltip);
            ConfirmExportCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// A change in the chosen items can change both whether export is allowed and which tooltip
        /// is shown.
        /// </summary>
        private void OnViewOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            ConfirmExportCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(() => ConfirmButtonTooltip);
        }

        #endregion
    }
}
