/*
 * Keeps one CoverflowControl for each coverflow view model in Data, along with its mirror control
 * in MirrorContainer, and rebuilds both sets whenever Data is replaced. It passes the controls'
 * mouse, click and media-summary events outward. Setting Data calls RequestVisualItemsRefresh,
 * which merges repeated requests and runs PostprocessChangedItems either at once or at
 * ApplicationIdle. After each rebuild, a background task picks items whose brushes need updating,
 * loads their preview images from ImageRepository and builds brushes on the dispatcher;
 * IsRenderingSuspended cancels or restarts that work. MirrorContainer and ImageRepository are
 * dereferenced without checks, so both must be set before a refresh runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using JetBrains.Annotations;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Tools;
using VelnoLin.Tools.EventArguments;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline.Tools;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    public class TimelineContainer : UiElement3DCollection<CoverflowControl>, INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// The coverflow whose LineColor carries the highlight colour; PostprocessChangedItems
        /// keeps it across a rebuild by matching Date.
        /// </summary>
        private ICoverflowViewModel _currentCoverflow;
        /// <summary>
        /// True from the moment a refresh is requested until PostprocessChangedItems finishes; any
        /// request made in that window is dropped.
        /// </summary>
        private bool _markedForPostprocessing;
        /// <summary>
        /// Starts as true, so only setting it to false starts a loading pass through the setter;
        /// PostprocessChangedItems starts a pass whatever this flag holds.
        /// </summary>
        private bool _isRenderingSuspended = true;

        private IEnumerable<ICoverflowViewModel> _data;
        private Color _currentCoverflowColor;
        private bool _isMultiSelect;

        public event Action ItemMouseEnterEvent = () => { };
        public event Action ItemMouseLeaveEvent = () => { };
        public event Action<ImageItemInteractionEventArgs> ItemClickedEvent = a => { };
        public event EventHandler<ImageItemInteractionEventArgs> ImageMouseDownEvent = (e, o) => { };
        public event PropertyChangedEventHandler PropertyChanged = (a, b) => { };
        public event EventHandler CoverflowCollectionChanged = (a, b) => { };
        public event EventHandler<ImageItemHoverEventArgs> ShowMediaSummaryEvent = (a, b) => { };
        /// <summary>
        /// The only event here with no empty default handler, which is why HideMediaSummary checks
        /// it for null.
        /// </summary>
        public event Action HideMediaSummaryEvent;
        public event EventHandler<FenterixItemSelectionChangedArgs<ITimelineItemViewModelBase>> FixMediaSummaryEvent = (a, b) => { };

        /// <summary>
        /// Each loading pass replaces this source and the token field below. InitializeImages reads
        /// the token through the field, so a pass that is still running checks the token of the
        /// most recent pass.
        /// </summary>
        private CancellationTokenSource _renderPreviewsThreadCts;
        private CancellationToken _processCoverflowPreviewImagesCancellationToken;
        private TimelineMirrorContainer _mirrorContainer;

        #endregion

        #region Constructors

        public TimelineContainer()
        {
            // In the designer the constructor returns early and skips the application resource
            // lookup.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            // If the resource is missing or is not a SolidColorBrush, _currentCoverflowColor keeps
            // the default Color value.
            var styleColorBrush = Application.Current.Resources["Sidexis_ColorBrush_StyleColor13"] as SolidColorBrush;
            if (styleColorBrush != null)
                _currentCoverflowColor = styleColorBrush.Color;
            LatestSelectedItemPosition = -1;
        }

        #endregion

        #region Properties

        public int LatestSelectedItemPosition { get; set; }

        [PublicAPI]
        public new TimelineMirrorContainer MirrorContainer
        {
            get { return _mirrorContainer; }
            set
            {
                _mirrorContainer = value; 
                // The mirror takes the container's current visibility; assigning null throws at
                // this line.
                _mirrorContainer.Visibility = Visibility;
            }
        }

        public bool IsMultiSelect
        {
            get { return _isMultiSelect; }
            set
            {
                if (_isMultiSelect == value)
                    return;

                // The early return above means the main window KeyDown handler is added only when
                // the value goes from false to true and removed only when it goes from true to
                // false, so it is never added twice.
                if (_isMultiSelect)
                {
                    Application.Current.MainWindow.KeyDown -= KeyDownCheckForSelectAll;
                }
                else
                {
                    Application.Current.MainWindow.KeyDown += KeyDownCheckForSelectAll;
                }

                _isMultiSelect = value;

            }
        }

        public bool IsRenderingSuspended
        {
            get { return _isRenderingSuspended; }

            set
            {
                if (_isRenderingSuspended == value)
                    return;

                _isRenderingSuspended = value;

                // The new value is passed straight through: true cancels the running pass and
                // false starts a new one.
                ProcessCoverflowPreviewImages(_isRenderingSuspended);
            }
        }

        public IImageRepository ImageRepository { get; set; }

        public ICoverflowViewModel CurrentCoverflow
        {
            get { return _currentCoverflow; }
            set
            {
                // The old coverflow's line is reset to white before the switch, so only the new
                // current coverflow shows the highlight colour.
                SetCurrentLineColor(Colors.White);
                _currentCoverflow = value;
                SetCurrentLineColor(_currentCoverflowColor);
            }
        }

        public IEnumerable<ICoverflowViewModel> Data
        {
            get { return _data; }
            set
            {
                _data = value;
                // A null value throws inside RequestVisualItemsRefresh at Data.Any().
                RequestVisualItemsRefresh();
            }
        }

        #endregion

        #region Methods Public

        public void SetVisibility(Visibility visibility)
        {
            Visibility = visibility;
            MirrorContainer.Visibility = visibility;
        }

        public void DeselectAllItems()
        {
            // ToList takes a snapshot before any IsSelected changes, so the Where filter is not
            // evaluated again while items are being deselected; items are cleared in ascending
            // DateTimeToSortBy order.
            var allSelectedItemsDescFromDate =
                Children
                    .SelectMany(cf => cf.Children.OfType<ImagePresenterControl>()
                                        .Where(coverflowItem => coverflowItem.Data.IsSelected)
                                        .Select(v=> v.Data)
                    )
                    .OrderBy(i => i.DateTimeToSortBy)
                    .ToList();

            foreach (var item in allSelectedItemsDescFromDate)
            {
                item.IsSelected = false;
            }
        }

        public void RemoveSelectedItemFromWorkstation(WorkstationItemViewModel selectedItem)
        {
            selectedItem.DeselectCoverflowItem();
        }

        public void RequestVisualItemsRefresh()
        {

            if (_markedForPostprocessing)
                return;

            _markedForPostprocessing = true;

            // Empty data is rebuilt at once, which clears all controls. Otherwise the rebuild
            // waits for ApplicationIdle, so several Data assignments before idle produce a single
            // rebuild.
            if (!Data.Any())
            {
                PostprocessChangedItems();
                return;
            }

            Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(PostprocessChangedItems));

            
        }

        #endregion

        #region Methods Private

        internal void RequestPreviewImagesUpdate()
        {
            // Starts a new pass even while IsRenderingSuspended is true.
            ProcessCoverflowPreviewImages(false);
        }

        private void SetCurrentLineColor(Color color)
        {
            if (_currentCoverflow != null) _currentCoverflow.LineColor = color;
        }

        private void ProcessCoverflowPreviewImages(bool stopProcessing)
        {
            if (stopProcessing)
            {
                if (_renderPreviewsThreadCts == null)
                    return;
                _renderPreviewsThreadCts.Cancel();
                return;
            }

            _renderPreviewsThreadCts = new CancellationTokenSource();
            _processCoverflowPreviewImagesCancellationToken = _renderPreviewsThreadCts.Token;
            // The item list is gathered on a task and the images are loaded in its continuation;
            // if the token is cancelled before the continuation is scheduled, it does not run.
            Task.Factory.StartNew(GetTimelineItemsToCreateImageFor, _processCoverflowPreviewImagesCancellationToken)
                .ContinueWith(r => InitializeImages(r.Result), _processCoverflowPreviewImagesCancellationToken);
        }

        private IList<ITimelineItemViewModelBase> GetTimelineItemsToCreateImageFor()
        {
            // Selected items that need a brush are included wherever they sit on the timeline. The
            // visible window is added to them, Distinct removes items that appear in both, and the
            // result is sorted ascending by date.
            var selectedTimelineItems = _data.SelectMany(coverflowViewModel => coverflowViewModel.Items)
                                             .Where(i => i.BrushUpdateRequired && i.IsSelected).ToList();
            var timelineItemsToShow = GetVisibleItemsToShow();
            return selectedTimelineItems.Concat(timelineItemsToShow)
                                        .Distinct()
                                        .OrderBy(i => i.DateTimeToSortBy)
                                        .ToList();
        }

        private List<TimelineItemViewModelBase> GetVisibleItemsToShow()
        {
            var currentPosition = 0;
            if (CurrentCoverflow != null)
                currentPosition = CurrentCoverflow.TimelinePosition;
            return
                _data.Where(d => d.TimelinePosition <= currentPosition + 3 && !(d.TimelinePosition < currentPosition - 1))
                    .SelectMany(coverflowViewModel => coverflowViewModel.Items)
                    .OfType<TimelineItemViewModelBase>()
                    .Where(i => i.BrushUpdateRequired)
                    .ToList();
        }

        private void InitializeImages(IEnumerable<ITimelineItemViewModelBase> timelineItems)
        {
            // The list arrives sorted ascending, so reversing it loads the latest items first.
            foreach (var timelineItem in timelineItems.Reverse())
            {
                // Checked before each item, so a cancellation takes effect only after the item in
                // progress finishes.
                if (_processCoverflowPreviewImagesCancellationToken.IsCancellationRequested)
                    return;
                var item = timelineItem; // do not move this aoutward because of closure
                // The image is loaded on the background thread. The synchronous Invoke then builds
                // and assigns the brush on the UI thread, so the loop waits for each item.
                // Clearing BrushUpdateRequired there keeps later passes from picking the item
                // again.
                var previewImage = ImageRepository.GetPreviewImage(item.PreviewImagePath);
                Dispatcher.Invoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    item.BrushUpdateRequired = false;
                    var brush = TimelineBrushGenerator.Generate(item, previewImage, false);
                    item.SetBrushes(brush);
                }));

            }
        }

        private void PostprocessChangedItems()
        {
            // ToList copies Children so they can be removed during iteration, and handlers are
            // unregistered before each control is cleared and disposed.
            Children.ToList().ForEach(cf =>
                                        {
                                            UnregisterEventhandlers(cf);
                                            cf.Clear();
                                            cf.Dispose();
                                            Children.Remove(cf);
                                        });

            MirrorContainer.Children.ToList().ForEach(cf =>
                                          {
                                              cf.Clear();
                                              MirrorContainer.Children.Remove(cf);
                                          });

            if (Data.Any())
            {
                var sw = new Stopwatch();
                sw.Start();
                // Controls and their mirrors are added in reverse Data order, so both collections
                // keep the same order.
                foreach (var viewModel in Data.Reverse())
                {
                    var item = new CoverflowControl(viewModel);
                    item.ItemMouseEnterEvent += () => OnMouseEnterEvent();
                    item.ItemMouseLeaveEvent += () => OnMouseLeaveEvent();
                    RegisterEventhandlers(item);
                    Children.Add(item);
                    MirrorContainer.Children.Add(item.MirrorControl);
                }

                // The current coverflow is kept when a new view model has the same Date; otherwise
                // the one with the lowest TimelinePosition is chosen.
                if (_currentCoverflow == null || Data.All(cfvm => cfvm.Date != _currentCoverflow.Date))
                {
                    CurrentCoverflow = Data.MinBy(i => i.TimelinePosition);
                }
                else
                {
                    CurrentCoverflow = Data.First(cfvm => cfvm.Date == _currentCoverflow.Date);
                }
                sw.Stop();
                System.Console.WriteLine(@"Timeline visual items are generated in: " + sw.ElapsedMilliseconds);
            }
            else
            {
                CurrentCoverflow = null;
            }

            // Raised only after CurrentCoverflow is settled, so listeners see the final selection.
            CoverflowCollectionChanged(this, System.EventArgs.Empty);

            // Starts loading previews for the new controls even while IsRenderingSuspended is
            // true.
            ProcessCoverflowPreviewImages(false);

            // Cleared last, so any refresh requested during the rebuild, such as from a
            // CoverflowCollectionChanged listener, is dropped.
            _markedForPostprocessing = false;
        }

        private void OnMouseEnterEvent()
        {
            ItemMouseEnterEvent();
        }

        private void OnMouseLeaveEvent()
        {
            ItemMouseLeaveEvent();
        }

        private void CfImageItemMouseDownEvent(object sender, ImageItemInteractionEventArgs e)
        {
            ImageMouseDownEvent(sender, e);
        }

        private void ItemOnItemClickedEvent(ImageItemInteractionEventArgs imageItemInteractionEventArgs)
        {
            ItemClickedEvent(imageItemInteractionEventArgs);
        }

        private void RegisterEventhandlers(CoverflowControl item)
        {
            item.ImageMouseDownEvent += CfImageItemMouseDownEvent;
            item.ShowMediaSummaryEvent += ShowMediaSummary;
            item.HideMediaSummaryEvent += HideMediaSummary;
            item.FixMediaSummaryEvent += FixMediaSummary;
            item.ItemClickedEvent += ItemOnItemClickedEvent;
        }


        private void UnregisterEventhandlers(CoverflowControl item)
        {
            item.ImageMouseDownEvent -= CfImageItemMouseDownEvent;
            item.ShowMediaSummaryEvent -= ShowMediaSummary;
            item.HideMediaSummaryEvent -= HideMediaSummary;
            item.FixMediaSummaryEvent -= FixMediaSummary;
            item.ItemClickedEvent -= ItemOnItemClickedEvent;
        }

        private void HideMediaSummary()
        {
            if (HideMediaSummaryEvent != null)
                HideMediaSummaryEvent();
        }

        private void ShowMediaSummary(object sender, ImageItemHoverEventArgs e)
        {
            ShowMediaSummaryEvent(sender, e);
        }

        private void FixMediaSummary(object sender, FenterixItemSelectionChangedArgs<ITimelineItemViewModelBase> e)
        {
            FixMediaSummaryEvent(sender, e);
        }
       
        private void KeyDownCheckForSelectAll(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // The handler is attached to the main window, so it fires even while this container is
            // hidden; this check ignores those keys.
            if (!IsVisible)
                return;

            // Passes whenever Control is held, including together with other modifiers.
            if ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Control) <= 0)
                return;

            if (e.Key != System.Windows.Input.Key.A)
                return;

            // Only enabled items are gathered, sorted ascending by DateTimeToSortBy. The first 64
            // are selected and the rest deselected: with 100 enabled items, the 64 earliest are
            // selected and 36 cleared.
            var allItemsDescFromDate =
                Children.SelectMany(
                    cf =>
                    cf.Children.OfType<ImagePresenterControl>()
                    .Where(coverflowItem => coverflowItem.Data.IsEnabled)
                    .Select(v=>v.Data))
                    .OrderBy(
                        i => i.DateTimeToSortBy)
                        .ToList();

            foreach (var item in allItemsDescFromDate.Take(64))
            {
                item.IsSelected = true;
            }
            foreach (var item in allItemsDescFromDate.Skip(64))
            {
                item.IsSelected = false;
            }

            // Clears the suspension so previews load; if it was already false the setter returns
            // early and no new pass starts.
            IsRenderingSuspended = false;
        }

        #endregion
    }
}
