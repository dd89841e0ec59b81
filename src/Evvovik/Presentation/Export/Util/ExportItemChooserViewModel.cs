/*
 * Keeps two lists of selectable export items, available and chosen, each shown through a sorted
 * WPF collection view. StartLoading fills the available list asynchronously through a
 * ThumbnailRenderer. When rendering ends, it marks loading finished, re-queries the four move
 * commands and raises LoadingFinished on the dispatcher. Every move between the lists clears
 * selection and recomputes unique file names for the chosen items. The names are also recomputed
 * when the anonymize or export format option changes. CanExport asks the workflow manager whether
 * the chosen raster items may be exported.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Data;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Extensions.Threading;
using VelnoLin.Tools.Weak;
using Evvovik.Presentation.Export.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Export;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Presentation.Export.Util
{
    public class ExportItemChooserViewModel
    {
        private readonly List<ISelectable> _availableExportItems;
        private readonly IExportOptions _exportOptions;
        private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;
        private readonly Func<IProgressSequence> _progressSequenceFactory;
        private readonly IExportableImageViewProvider _exportableImageViewProvider;
        private readonly IWorkflowManager _workflowManager;
        /// <summary>
        /// Holds the LoadingFinished subscribers; it stays null until one is added, which is why
        /// the invocation checks for null first.
        /// </summary>
        private WeakMulticastDelegate _loadingFinishedHandlers;

        public event Action LoadingFinished
        {
            add { _loadingFinishedHandlers = WeakMulticastDelegate.CombineUnique(_loadingFinishedHandlers, value); }
            remove { _loadingFinishedHandlers = WeakMulticastDelegate.Remove(_loadingFinishedHandlers, value); }
        }

        public ExportItemChooserViewModel(IExportOptions exportOptions, Func<IProgressSequence> progressSequenceFactory, INotifyPropertyChangedListener notifyPropertyChangedListener, IExportableImageViewProvider exportableImageViewProvider, IWorkflowManager workflowManager)
        {
            _workflowManager = workflowManager;
            _exportableImageViewProvider = exportableImageViewProvider;
            _progressSequenceFactory = progressSequenceFactory;
            _notifyPropertyChangedListener = notifyPropertyChangedListener;
            _exportOptions = exportOptions;
            _availableExportItems = new List<ISelectable>();

            // A plain List raises no change notifications, so every change to these lists is
            // followed by an explicit Refresh of its view.
            AvailableExportItemsView = CollectionViewSource.GetDefaultView(_availableExportItems);
            // set default sort
            AvailableExportItemsView.SortDescriptions.Add(new SortDescription("DisplayName", ListSortDirection.Ascending));
            AvailableExportItemsView.SortDescriptions.Add(new SortDescription("DisplayName", ListSortDirection.Ascending));

            ChosenExportItems = new List<ISelectable>();
            ChosenExportItemsView = CollectionViewSource.GetDefaultView(ChosenExportItems);
            // The chosen list sorts by FileName, which UpdateFilenamesOfChoosenItems assigns, so
            // that view must be refreshed after names change.
            ChosenExportItemsView.SortDescriptions.Add(new SortDescription("FileName", ListSortDirection.Ascending));

            // Until this becomes true, every move command and CanExport report false.
            IsLoadingFinished = false;

            // Each add/remove pair reuses the same helpers with source and destination swapped.
            AddSelectionToExportCommand = new FenterixUICommand(cmd => MoveSelectedItems(_availableExportItems, ChosenExportItems), cmd => CanMoveSelectedItems(_availableExportItems));
            RemoveSelectionFromExportCommand = new FenterixUICommand(cmd => MoveSelectedItems(ChosenExportItems, _availableExportItems), cmd => CanMoveSelectedItems(ChosenExportItems));
            AddAllAvailableItemsToExportCommand = new FenterixUICommand(cmd => MoveAllItems(_availableExportItems, ChosenExportItems), cmd => CanMoveAllItems(_availableExportItems));
            RemoveAllSelectedItemsFromExportCommand = new FenterixUICommand(cmd => MoveAllItems(ChosenExportItems, _availableExportItems), cmd => CanMoveAllItems(ChosenExportItems));

            // Both options feed into CreateExportFilename, so a change to either can alter every
            // chosen item's name.
            _notifyPropertyChangedListener.Attach<IExportOptions, bool>(_exportOptions, i => i.Anonymize, UpdateFilenamesOfChoosenItems);
            _notifyPropertyChangedListener.Attach<IExportOptions, VelnoLin.Business.MediaManagement.Contracts.ImportExport.CodecFileFormat>(_exportOptions, i => i.ExportFormat, UpdateFilenamesOfChoosenItems);
        }

        public List<ISelectable> ChosenExportItems { get; private set; }

        public bool IsLoadingFinished { get; private set; }

        public ICollectionView AvailableExportItemsView { get; private set; }

        public ICollectionView ChosenExportItemsView { get; private set; }

        public IFenterixUICommand AddSelectionToExportCommand { get; private set; }
        public IFenterixUICommand RemoveSelectionFromExportCommand { get; private set; }
        public IFenterixUICommand AddAllAvailableItemsToExportCommand { get; private set; }
        public IFenterixUICommand RemoveAllSelectedItemsFromExportCommand { get; private set; }

        public void StartLoading()
        {
            // A new renderer is created per call because a ThumbnailRenderer refuses reuse once it
            // has finished.
            ThumbnailRenderer renderer = new ThumbnailRenderer(_progressSequenceFactory,
                (viewInfo, preview, resolution) =>
                {
                   // The renderer runs this callback through the application dispatcher, so the
                   // list and view are changed on the UI thread.
                   _availableExportItems.Add(new ExportItemViewModel(viewInfo, preview, _exportOptions, _notifyPropertyChangedListener));
                    AvailableExportItemsView.Refresh();
                },
                () =>
                {
                    // This runs on the renderer's continuation thread, so the command refresh and
                    // the event are marshalled through Dispatch.
                    IsLoadingFinished = true;

                    Dispatch(() =>
                    {
                        AddSelectionToExportCommand.RaiseCanExecuteChanged();
                        RemoveSelectionFromExportCommand.RaiseCanExecuteChanged();
                        AddAllAvailableItemsToExportCommand.RaiseCanExecuteChanged();
                        RemoveAllSelectedItemsFromExportCommand.RaiseCanExecuteChanged();
                    });

                    Dispatch(() =>
                    {
                        if (_loadingFinishedHandlers != null)
                        {
                            _loadingFinishedHandlers.InvokeSafe();
                        }
                    });
                    
                });

            renderer.RenderThumbnails(_exportableImageViewProvider);
        }


        public void Cleanup()
        {
            _availableExportItems.Clear();
            ChosenExportItems.Clear();
            AvailableExportItemsView.Refresh();
            ChosenExportItemsView.Refresh();
        }

        public bool CanExport()
        {
            if (!IsLoadingFinished)
                return false;
            // Only chosen items implementing IRasterImageExportItem count; any other chosen items
            // are left out of the check.
            var items = ChosenExportItems.OfType<IRasterImageExportItem>().ToList();

            if (!items.Any())
                return false;

            // The payload is built only for the workflow check, with an empty string and false for
            // its remaining arguments.
            var payload = new RasterImageExportPayload(items, _exportOptions.Anonymize, String.Empty, _exportOptions.ExportFormat, false);

            return _workflowManager.CanPerformWorkflowStep<RasterImageExportWorkfowStep, RasterImageExportPayload>(payload);
        }


        private bool CanMoveSelectedItems(IEnumerable<ISelectable> source)
        {
            if (!IsLoadingFinished)
                return false;

            return source.Any(i => i.IsSelected);
        }

        private bool CanMoveAllItems(IEnumerable<ISelectable> source)
        {
            return IsLoadingFinished && source.Any();
        }

        private void MoveSelectedItems(List<ISelectable> source, List<ISelectable> destination)
        {
            // The selected items are copied out before RemoveAll, because afterwards they are no
            // longer in the source list.
            var itemsToMove = source.Where(i => i.IsSelected).ToList();
            source.RemoveAll(it => it.IsSelected);
            destination.AddRange(itemsToMove);

            // Selection is cleared in both lists, so no item stays selected after a move.
            foreach (ISelectable options in source)
            {
                options.IsSelected = false;
            }
            foreach (ISelectable options in destination)
            {
                options.IsSelected = false;
            }
            // Names are recomputed even when items return to the available list, because removing
            // one can change the numbering of the rest.
            UpdateFilenamesOfChoosenItems();
        }

        private void MoveAllItems(List<ISelectable> source, List<ISelectable> destination)
        {
            // AddRange copies the items before Clear empties the source; reversing the order would
            // move nothing.
            destination.AddRange(source);
            source.Clear();

            // The source is empty at this point, so only the destination needs its selection
            // cleared.
            foreach (ISelectable options in destination)
            {
                options.IsSelected = false;
            }
            UpdateFilenamesOfChoosenItems();
        }

        private void UpdateFilenamesOfChoosenItems()
        {
            // All names are blanked first, so stale names cannot block new ones. The Cast assumes
            // every chosen item is an ExportItemViewModel, as StartLoading creates them.
            ChosenExportItems.Cast<ExportItemViewModel>()
                .ForEach(it => it.FileName = string.Empty);

            foreach (ExportItemViewModel item in ChosenExportItems.Cast<ExportItemViewModel>())
            {
                string filename = string.Empty;
                int number = 0;

                // Tries numbers upward until no chosen item holds the name. The item's own name is
                // blank, so it never collides with itself. For example, three items with the same
                // base name, in list order, get numbers 0, 1 and 2.
                while (true)
                {
                    filename = ExportFilenameCreator.CreateExportFilename(item.ExportableImageViewInfo, _exportOptions.ExportFormat.SupportedFormatExtension,  _exportOptions.Anonymize, number);
                    if (ChosenExportItems.Cast<ExportItemViewModel>().All(it=> it.FileName != filename))
                    {
                        break;
                    }
                    number++;
                }
                item.FileName = filename;
            }
            // Both views are refreshed so that the FileName sort and the displayed names update.
            AvailableExportItemsView.Refresh();
            ChosenExportItemsView.Refresh();
        }

        private void Dispatch(System.Action del)
        {
            System.Windows.Threading.Dispatcher dispatcher = DispatcherProvider.GetDispatcher();

            // On the UI thread the action runs at once; otherwise Invoke blocks the caller until
            // the dispatcher has run it.
            if (dispatcher.CheckAccess())
            {
                del();
            }
            else
            {
                dispatcher.Invoke(del);
            }
        }
    }
}
