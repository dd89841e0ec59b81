/*
 * Shows the timeline items of one date as a 3D coverflow. Each item view model is wrapped in an
 * ImagePresenterControl kept in _sortedData, and UpdateItemGroups splits that list into a left
 * stack, a front group of at most FRONT_ITEMS_COUNT items and a right stack, with CoverflowHelper
 * computing each item's offset and angle. ReorganizeImageControls separately rebuilds the order of
 * Children and of the mirror's children from each item's half. Hovering an item lets a one-second
 * timer pull a stacked item into the front group. Item events are forwarded through this control's
 * own events, and two date labels with mirror copies follow the view model's text, color and
 * opacity.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using VelnoLin.Tools;
using VelnoLin.Tools.EventArguments;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using TimelineLabel = Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineView.TimelineLabel;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    public sealed class CoverflowControl : UiElement3DCollection<ImagePresenterControlBase>, IDisposable
    {
        /// <summary>
        /// Size of the front group. UpdateItemGroups also caps the side stack layout count with it,
        /// so 4 items give 4 and 10 items give 6.
        /// </summary>
        public const int FRONT_ITEMS_COUNT = 6;
        public static readonly RoutedEvent CoverflowNavigationEvent;
        private readonly AbsoluteDateTimelineLabel _absoluteLabel;
        private readonly TimelineView.RelativeDateTimelineLabel _relativeLabel;
        private readonly ICoverflowViewModel _data;
        private readonly CoverflowMirrorControl _mirrorControl;
        /// <summary>
        /// The three stacks split _sortedData by index after each UpdateItemGroups call: below the
        /// starting index, from the starting to the ending index, and above the ending index.
        /// </summary>
        private readonly List<ImagePresenterControl> _rightStack = new List<ImagePresenterControl>();
        private readonly List<ImagePresenterControl> _leftStack = new List<ImagePresenterControl>();
        private readonly List<ImagePresenterControl> _middleStack = new List<ImagePresenterControl>();
        /// <summary>
        /// Item controls in collection order. The constructor inserts each one at index 0, so this
        /// list holds them in reverse order of _data.Items, while collection Add events insert at
        /// the reported index.
        /// </summary>
        private readonly List<ImagePresenterControl> _sortedData = new List<ImagePresenterControl>();
        /// <summary>
        /// Filled only by ReorganizeImageControls from IsOnRightHalf; _rightHalf is kept in reverse
        /// order of _sortedData.
        /// </summary>
        private readonly List<ImagePresenterControl> _leftHalf = new List<ImagePresenterControl>();
        private readonly List<ImagePresenterControl> _rightHalf = new List<ImagePresenterControl>();
        /// <summary>
        /// Ticks every second while enabled, and each tick flows the hovered item if it sits in a
        /// side stack.
        /// </summary>
        private readonly DispatcherTimer _flowTimer;
        private ImagePresenterControl _selectedItem;
        private ImagePresenterControl _hoveredImagePresenter;
        /// <summary>
        /// Side that the item last pulled in by FlowStackIfNeeded came from.
        /// </summary>
        private Position _lastSelectedItemPosition = Position.Left;

        /// <summary>
        /// Each event starts with an empty handler, so it can be raised without a null check.
        /// </summary>
        public event EventHandler<ImageItemInteractionEventArgs> ImageMouseDownEvent = (e, o) => { };
        public event EventHandler<ImageItemHoverEventArgs> ShowMediaSummaryEvent = (e, o) => { };
        public event EventHandler<FenterixItemSelectionChangedArgs<ITimelineItemViewModelBase>> FixMediaSummaryEvent = (e, o) => { };
        public event Action HideMediaSummaryEvent = () => { };

        public event Action ItemMouseEnterEvent = () => { };
        public event Action ItemMouseLeaveEvent = () => { };
        public event Action<ImageItemInteractionEventArgs> ItemClickedEvent = e => { };

        public CoverflowControl(ICoverflowViewModel data)
        {
            _mirrorControl = new CoverflowMirrorControl();
            // This subscription comes before OffsetZ is set below, so the mirror receives the
            // initial depth too.
            TranslateTransform.Changed += OnTranslateTransformChanged;

            _data = data;
            _data.PropertyChanged += DataOnPropertyChanged;
            _data.CoverflowLineColorChanged += OnCoverflowLineColorChanged;
            _data.CoverflowOpacityChanged += OnCoverflowOpacityChanged;
            
            _data.Items.InvokeIfTypeIs<INotifyCollectionChanged>(e => { e.CollectionChanged += ItemsCollectionChanged; });

            TranslateTransform.OffsetZ = TimelineScene.GetCoverflowCoordinateForPosition(_data.TimelinePosition);

            foreach (var item in _data.Items)
            {
                // Inserting each item at index 0 reverses the order, so items A, B, C give
                // _sortedData C, B, A.
                AddItem(item, 0);
            }

            _absoluteLabel = new AbsoluteDateTimelineLabel
            {
                PositionZ = 0,
                Color = Colors.White,
                Text = _data.Date.ToShortDateString()
            };

            _relativeLabel = new TimelineView.RelativeDateTimelineLabel
            {
                PositionZ = 0,
                Text = _data.DateDeltaLocalizedText
            };

            Children.Add(_absoluteLabel);
            MirrorControl.Children.Add(_absoluteLabel.MirrorLabel);

            // The relative label and its mirror are shown only for a non-empty delta text.
            // DataOnPropertyChanged adds or removes them later.
            if (_data.DateDeltaLocalizedText != string.Empty)
            {
                Children.Add(_relativeLabel);
                MirrorControl.Children.Add(_relativeLabel.MirrorLabel);
            }

            // Setting IsEnabled starts the timer at once, but ticks do nothing until an item is
            // hovered.
            _flowTimer = new DispatcherTimer {Interval = TimeSpan.FromSeconds(1), IsEnabled = true};
            _flowTimer.Tick += OnFlowTimerElapsed;
            _hoveredImagePresenter = null;
            // Places the first item at the front without animation, then adds the item controls
            // and their mirrors to Children.
            ReflowItems();
            ReorganizeImageControls();
        }

        static CoverflowControl()
        {
            // Registered as a bubbling event, so ancestors of this control can handle it.
            CoverflowNavigationEvent = EventManager.RegisterRoutedEvent(nameof(CoverflowNavigation), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CoverflowControl));
        }

        public event RoutedEventHandler CoverflowNavigation
        {
            add => AddHandler(CoverflowNavigationEvent, value);
            remove => RemoveHandler(CoverflowNavigationEvent, value);
        }

        public ICoverflowViewModel Data => _data;

        public CoverflowMirrorControl MirrorControl => _mirrorControl;

        /// <summary>
        /// Builds a new list on every call from the items whose IsSelected is set.
        /// </summary>
        public IList<ImagePresenterControl> SelectedItems => _sortedData.Where(item => item.IsSelected).ToList();

        /// <summary>
        /// Clears the data and control.
        /// </summary>
        public void Clear()
        {
            // Unhooks and disposes every item control and empties all lists. It then removes every
            // child, including the date labels.
            foreach (var item in _sortedData)
            {
                RemoveEventHandlers(item);
                item.Dispose();
            }

            _selectedItem = null;
            _sortedData.Clear();
            _leftHalf.Clear();
            _rightHalf.Clear();
            _rightStack.Clear();
            _leftStack.Clear();
            _middleStack.Clear();
            // With a null item this only empties the three stacks again, and no layout is run.
            UpdateItemGroups(null, Position.Left, withAnimation: true);

            // Each pass removes the first child, so Children.Count passes empty the collection.
            for (var i = Children.Count - 1; i >= 0; i--)
            {
                Children.RemoveAt(0);
            }
        }

        /// <summary>
        /// Flows the stack if the ImagePresenterControl is in the left/right stack.
        /// </summary>
        /// <param name="imagePresenter">The image presenter to be depicted.</param>
        public void FlowStackIfNeeded(ImagePresenterControl imagePresenter)
        {
            // A left-stack item becomes the first item of the front group, and a right-stack item
            // becomes its last. An item already in front, absent or null changes nothing. For
            // example, with 10 items and a front of 0..5, flowing item 7 from the right gives left
            // stack 0,1, front 2..7 and right stack 8,9.
            if (_leftStack.Contains(imagePresenter))
            {
                _selectedItem = imagePresenter;
                _lastSelectedItemPosition = Position.Left;
                UpdateItemGroups(_selectedItem, _lastSelectedItemPosition);

                return;
            }

            if (_rightStack.Contains(imagePresenter))
            {
                _selectedItem = imagePresenter;
                _lastSelectedItemPosition = Position.Right;
                UpdateItemGroups(_selectedItem, _lastSelectedItemPosition);
            }
        }

        public bool IsInStack(ImagePresenterControl item)
        {
            // Returns true for any item outside the front group, including one that is in no stack
            // at all.
            return _middleStack.All(ipc => ipc != item);
        }

        public void Dispose()
        {
            // Unhooks the tick handler and stops the timer, so no further flows happen.
            _flowTimer.Tick -= OnFlowTimerElapsed;
            _flowTimer.Stop();
            _flowTimer.IsEnabled = false;
        }

        private void OnTranslateTransformChanged(object sender, EventArgs e)
        {
            // Copies all three offsets, so the mirror moves with this control.
            MirrorControl.TranslateTransform.OffsetX = TranslateTransform.OffsetX;
            MirrorControl.TranslateTransform.OffsetY = TranslateTransform.OffsetY;
            MirrorControl.TranslateTransform.OffsetZ = TranslateTransform.OffsetZ;
        }

        private void OnCoverflowLineColorChanged()
        {
            // The same animation object moves both labels' color to the new line color over one
            // second.
            var lineColorAnimation = new ColorAnimation
            {
                To = _data.LineColor,
                Duration = TimeSpan.FromMilliseconds(1000),
                EasingFunction = new CircleEase {EasingMode = EasingMode.EaseInOut}
            };

            _relativeLabel.BeginAnimation(TimelineLabel.ColorProperty, lineColorAnimation);
            _absoluteLabel.BeginAnimation(TimelineLabel.ColorProperty, lineColorAnimation);
        }

        private void OnCoverflowOpacityChanged()
        {
            // The cast truncates toward zero, so Opacity 1 gives 255 and 0.5 gives 127.
            var opacityAsByte = (byte) (255*_data.Opacity);

            // The labels are assigned after the constructor subscribes to this event, so a
            // notification arriving before that returns here.
            if (_relativeLabel == null || _absoluteLabel == null)
                return;
                
            _relativeLabel.Transparency = opacityAsByte;
            _absoluteLabel.Transparency = opacityAsByte;
        }

        private void DataOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only changes of the delta text matter here, and the label and its mirror are always
            // added or removed together.
            if (propertyChangedEventArgs.PropertyName == nameof(_data.DateDeltaLocalizedText))
            {
                // The label is removed only when the text is empty and the label is shown.
                // Otherwise the text is copied and the pair is added if missing.
                if (_data.DateDeltaLocalizedText == string.Empty && Children.Contains(_relativeLabel))
                {
                    Children.Remove(_relativeLabel);
                    MirrorControl.Children.Remove(_relativeLabel.MirrorLabel);
                }
                else
                {
                    _relativeLabel.Text = _data.DateDeltaLocalizedText;
                    
                    if (Children.Contains(_relativeLabel) == false)
                    {
                        Children.Add(_relativeLabel);
                        MirrorControl.Children.Add(_relativeLabel.MirrorLabel);
                    }
                }
            }
        }

        private void RemoveItem(ITimelineItemViewModelBase item)
        {
            // Finds the control by comparing Data with the removed view model by reference; an
            // unknown item is ignored.
            var target = _sortedData.FirstOrDefault(imagePresenterControl => imagePresenterControl.Data == item);

            if (target == null)
            {
                return;
            }

            // Unhooks the control before disposing it, then removes it from every list that holds
            // it.
            RemoveEventHandlers(target);
            target.Dispose();
            
            if (_leftHalf.Contains(target))
            {
                _leftHalf.Remove(target);
            }

            if (_rightHalf.Contains(target))
            {
                _rightHalf.Remove(target);
            }

            if (_rightStack.Contains(target))
            {
                _rightStack.Remove(target);
            }

            if (_leftStack.Contains(target))
            {
                _leftStack.Remove(target);
            }

            if (_middleStack.Contains(target))
            {
                _middleStack.Remove(target);
            }

            _sortedData.Remove(target);
        }

        private void ImageItemMouseEnterEvent(object sender, ImageItemInteractionEventArgs e)
        {
            var target = sender as ImagePresenterControl;

            if (target == null)
            {
                return;
            }

            // Remembers the hovered item for the timer and enlarges it to 1.4 times its size in
            // 0.05 s.
            _hoveredImagePresenter = target;
            _flowTimer.Start();
            ItemMouseEnterEvent();
            InitializePreview(target);
        }

        private void ImageItemMouseLeaveEvent(object sender, ImageItemInteractionEventArgs e)
        {
            var target = sender as ImagePresenterControl;

            if (target == null)
            {
                return;
            }

            // Clearing the hovered item makes later ticks do nothing, and the scale returns to 1
            // over 0.3 s.
            _hoveredImagePresenter = null;
            _flowTimer.Stop();
            ItemMouseLeaveEvent();
            RestorePreviewItemPosition(target);
        }

        private void OnFlowTimerElapsed(object sender, EventArgs e)
        {
            // Without a hovered item the tick is ignored. With one, every tick retries the flow,
            // which changes nothing once the item is in front.
            if (_hoveredImagePresenter == null)
                return;

            FlowStackIfNeeded(_hoveredImagePresenter);
        }

        /// <summary>
        /// Restores the ScaleTransformation of an ImagePresenterControl to its initial values.
        /// </summary>
        /// <param name="target">The ImagePresenterControl that should be transformed.</param>
        private void RestorePreviewItemPosition(ImagePresenterControl target)
        {
            var scaleRestorationAnimation = new DoubleAnimation
            {
                Duration = TimeSpan.FromSeconds(.3),
                To = 1.0,
                DecelerationRatio = .5
            };

            // The same animation runs on X and Y, so the item keeps its proportions while it
            // shrinks.
            target.ScaleTransformation.BeginAnimation(ScaleTransform3D.ScaleXProperty, scaleRestorationAnimation);
            target.ScaleTransformation.BeginAnimation(ScaleTransform3D.ScaleYProperty, scaleRestorationAnimation);
        }

        /// <summary>
        /// Initializes the ScaleTransformation for the preview element.
        /// </summary>
        /// <param name="target">The ImagePresenterControl that should be transformed.</param>
        private void InitializePreview(ImagePresenterControl target)
        {
            var scaleInitializationAnimation = new DoubleAnimation
            {
                Duration = TimeSpan.FromSeconds(.05),
                To = 1.4,
                DecelerationRatio = .5
            };

            target.ScaleTransformation.BeginAnimation(ScaleTransform3D.ScaleXProperty, scaleInitializationAnimation);
            target.ScaleTransformation.BeginAnimation(ScaleTransform3D.ScaleYProperty, scaleInitializationAnimation);
        }

        private void OnNavigateEvent()
        {
            var args = new RoutedEventArgs(CoverflowNavigationEvent);
            RaiseEvent(args);
        }

        private void RemoveEventHandlers(ImagePresenterControl item)
        {
            item.ImageItemClickedEvent -= OnItemClickedEvent;
            item.ImageMouseDownEvent -= ImageItemMouseDownEvent;
            item.DoImagePreviewEvent -= ImageItemMouseEnterEvent;
            item.UndoImagePreviewEvent -= ImageItemMouseLeaveEvent;
            item.ShowMediaSummaryEvent -= ImageItemShowMediaSummaryEvent;
            item.HideMediaSummaryEvent -= ImageItemHideMediaSummaryEvent;
            item.FlowStackIfNeededEvent -= OnFlowStackIfNeededEvent;
            item.HalfChangedEvent -= OnItemHalfChangedEvent;
        }

        private void OnFlowStackIfNeededEvent(object sender, EventArgs eventArgs)
        {
            // A sender that is not an ImagePresenterControl becomes null and is found in neither
            // stack.
            FlowStackIfNeeded(sender as ImagePresenterControl);
        }

        /// <summary>
        /// Organizes the ImagePresenterControls depending on the selected item and its position.
        /// </summary>
        private void ReflowItems()
        {
            // Resets the front group to start at the first item. The constructor and every
            // collection change other than Reset pass through here.
            _selectedItem = _sortedData.FirstOrDefault();

            UpdateItemGroups(_selectedItem, Position.Left, withAnimation: false);
        }

        private void AddItem(ITimelineItemViewModelBase data, int position)
        {
            var target = new ImagePresenterControl(data);
            _sortedData.Insert(position, target);

            // In design mode the controls are created but not wired to any handler.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            SetupEventHandlers(target);
        }

        private void SetupEventHandlers(ImagePresenterControl item)
        {
            item.ImageItemClickedEvent += OnItemClickedEvent;
            item.ImageMouseDownEvent += ImageItemMouseDownEvent;
            item.DoImagePreviewEvent += ImageItemMouseEnterEvent;
            item.UndoImagePreviewEvent += ImageItemMouseLeaveEvent;
            item.ShowMediaSummaryEvent += ImageItemShowMediaSummaryEvent;
            item.HideMediaSummaryEvent += ImageItemHideMediaSummaryEvent;
            item.FixMediaSummaryEvent += ImageItemFixMediaSummaryEvent;
            item.FlowStackIfNeededEvent += OnFlowStackIfNeededEvent;
            item.HalfChangedEvent += OnItemHalfChangedEvent;
        }

        private void ImageItemFixMediaSummaryEvent(object sender, FenterixItemSelectionChangedArgs<ITimelineItemViewModelBase> e)
        {
            FixMediaSummaryEvent(sender, e);
        }

        private void ImageItemShowMediaSummaryEvent(object sender, ImageItemHoverEventArgs e)
        {
            ShowMediaSummaryEvent(sender, e);
        }

        private void ImageItemHideMediaSummaryEvent()
        {
            HideMediaSummaryEvent();
        }

        private void ImageItemMouseDownEvent(object sender, ImageItemInteractionEventArgs e)
        {
            ImageMouseDownEvent(sender, e);
        }

        private void OnItemClickedEvent(object sender, ImageItemInteractionEventArgs e)
        {
            ItemClickedEvent(e);
        }

        private void ItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // New items go to consecutive indexes starting at NewStartingIndex. Items of
                // another type are skipped without advancing the index.
                var i = e.NewStartingIndex;

                foreach (var item in e.NewItems.OfType<TimelineItemViewModelBase>())
                {
                    AddItem(item, i);
                    ++i;
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // Each removed view model is matched to its control by reference.
                foreach (var item in e.OldItems.OfType<TimelineItemViewModelBase>())
                {
                    RemoveItem(item);
                }
            }

            // Reset empties this control and the mirror, then returns without a reflow because no
            // item remains.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                Clear();
                MirrorControl.Clear();
                return;
            }

            // Add, Remove and every other non-Reset action end here, which puts the first item
            // back at the front.
            ReflowItems();
        }

        /// <summary>
        /// Groups the ImagePresenterControls by using sorted data and places them in their respective group/stack.
        /// </summary>
        /// <param name="item">The item to be on the second left position in a stack.</param>
        /// <param name="position">The position to setup an order type.</param>
        /// <param name="withAnimation">true: initialize depiction with animation, false: initialize depiction without animation</param>
        private void UpdateItemGroups(ImagePresenterControl item, Position position, bool withAnimation = true)
        {
            // The stacks are emptied first, so a null item leaves all three empty.
            _rightStack.Clear();
            _leftStack.Clear();
            _middleStack.Clear();

            if (item == null)
            {
                return;
            }

            // Equals min(count, FRONT_ITEMS_COUNT) and is passed to the side stack layouts; the
            // center layout always gets FRONT_ITEMS_COUNT.
            var frontMinusOne = _sortedData.Count <= FRONT_ITEMS_COUNT ? _sortedData.Count : FRONT_ITEMS_COUNT;
            // An item not in _sortedData gives an IndexOf of -1, for which the helpers return 0
            // and count - 1, putting every item in front. For example, 10 items with index 0 and
            // Left give a start of 0 and an end of 5.
            var startingIndex = CoverflowHelper.GetFrontStartingIndex(_sortedData.Count, _sortedData.IndexOf(item), FRONT_ITEMS_COUNT, position);
            var endingIndex = CoverflowHelper.GetFrontEndingIndex(_sortedData.Count, _sortedData.IndexOf(item), FRONT_ITEMS_COUNT, position);
            
            for (var i = 0; i < startingIndex; i++)
            {
                _leftStack.Add(_sortedData[i]);
                // This is the distance from the front group, with 1 for the nearest item. For
                // example, a start of 2 gives item 0 the value 2 and item 1 the value 1.
                CoverflowHelper.LayoutLeftStackItem(_sortedData[i], startingIndex - i, frontMinusOne, withAnimation);
            }

            for (var i = startingIndex; i <= endingIndex; i++)
            {
                _middleStack.Add(_sortedData[i]);
                // Position within the front group, 0 for its first item.
                CoverflowHelper.LayoutCenterStackItem(_sortedData[i], i - startingIndex, FRONT_ITEMS_COUNT, withAnimation);
            }

            for (var i = endingIndex + 1; i < _sortedData.Count; i++)
            {
                _rightStack.Add(_sortedData[i]);
                // Here the item next to the front group gets 0. For example, an end of 7 gives
                // item 8 the value 0 and item 9 the value 1.
                CoverflowHelper.LayoutRightStackItem(_sortedData[i], i - endingIndex - 1, frontMinusOne, withAnimation);
            }
        }

        private void RemoveAllImageControls()
        {
            // Snapshots with ToList, so removing does not change the collections being enumerated.
            // Only item controls are removed, and other children stay.
            var children = Children.OfType<ImagePresenterControl>().ToList();
            var mirrorChildren = MirrorControl.Children.OfType<ImagePresenterMirrorControl>().ToList();
            children.ForEach(i => Children.Remove(i));
            mirrorChildren.ForEach(i => MirrorControl.Children.Remove(i));
        }

        private void ReorganizeImageControls()
        {
            RemoveAllImageControls();

            _leftHalf.Clear();
            _rightHalf.Clear();

            foreach (var item in _sortedData)
            {
                if (item.IsOnRightHalf)
                {
                    // Inserting at 0 reverses the right half. For example, _sortedData A,B,C,D
                    // with C and D on the right half gives Children D,C,A,B.
                    _rightHalf.Insert(0, item);
                }
                else
                {
                    _leftHalf.Add(item);
                }
            }

            Children.AddRange(_rightHalf);
            Children.AddRange(_leftHalf);

            // The mirror children follow the same order as Children.
            MirrorControl.Children.AddRange(_rightHalf.Select(p => p.MirrorControl));
            MirrorControl.Children.AddRange(_leftHalf.Select(p => p.MirrorControl));
        }

        private void OnItemHalfChangedEvent(object sender, EventArgs eventArgs)
        {
            var item = sender as ImagePresenterControl;
            
            if (item == null)
                return;

            // Any half change reported by an item rebuilds the whole child order.
            ReorganizeImageControls();
        }
    }
}
