/*
 * Shows a popup beside a scroll bar while its thumb is dragged, listing the content entries around
 * the current scroll position in a vertical coverflow. Each Scroll event stores the thumb's
 * relative position and rebuilds the layout. The entries of ItemsDict become contiguous spans, and
 * the span containing the position becomes the current item. That item and two neighbours on each
 * side fill five slots, and each slot gets a size, a top and left offset and a scale. Releasing
 * the mouse on the scroll bar closes the popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace VelnoLin.Presentation.PatientManagement
{
  /// <summary>
  ///   Class to create a coverflow-like object
  /// </summary>
  internal class PatientListPopupCoverflow
  {
    #region Constants

    #region PRIVATE

    /// <summary>
    /// Vertical offset in pixels applied at full shrink (relative size 0) to move a neighbour away
    /// from the thumb position; a size of 2/3 moves it by about 26.7.
    /// </summary>
    private const double DISTANCE_BETWEEN_COVERFLOW_ITEMS = 80;
    /// <summary>
    /// Horizontal shift in pixels at relative size 0; an item moves right by (1 - size) times this,
    /// so the current item at its midpoint stays at 0 and a size of 1/3 shifts by about 86.7.
    /// </summary>
    private const int MAX_TRANSLATE_OF_LEFT_PROPERTY = 130;

    #endregion PRIVATE

    #endregion Constants

    #region Fields

    /// <summary>
    /// Holds one item per ItemsDict entry and is rebuilt on each layout pass.
    /// </summary>
    private readonly List<PatientListPopupCoverflowItem> _possibleCoverflowItems = new List<PatientListPopupCoverflowItem>();
    /// <summary>
    /// After each layout this holds exactly five entries, from two before the current item to two
    /// after it, with the current item in slot 2; AddItemsToCanvas relies on this count.
    /// </summary>
    private readonly List<PatientListPopupCoverflowItem> _coverflowItemsToUse = new List<PatientListPopupCoverflowItem>();
    private readonly ScrollBar _scrollbar;
    private readonly Popup _coverflowPopup;
    private readonly Canvas _dataItemsCanvas;

    private PatientListPopupCoverflowItem _currentItem;

    /// <summary>
    /// Maps each entry's content to the relative scroll position where its span ends.
    /// </summary>
    private Dictionary<object, double> _itemsDict = new Dictionary<object, double>();
    private double _scrollbarTrackRelativePosition;
    /// <summary>
    /// Written by CalculateCurrentItemsDelta and read by CalculateItemsTopPropertyInCanvas, so the
    /// delta has to be computed before the tops are set.
    /// </summary>
    private bool _isCurrentItemInTopHalf;

    #endregion Fields

    #region Construction and destruction

    /// <summary>
    ///   Constructor of the PatientListPopupCoverflow class
    /// </summary>
    /// <param name="scrollBar"> The scroll bar the coverflow is attached to</param>
    public PatientListPopupCoverflow(ScrollBar scrollBar)
    {
      _scrollbar = scrollBar;
      _scrollbar.Scroll += ScrollViewerPositionChanged;
      _scrollbar.PreviewMouseUp += ScrollbarMouseLeftButtonUp;

      // Placed relative to the scroll bar and shifted left by its own width, so it appears
      // directly to the left of the bar.
      _coverflowPopup = new Popup
      {
        AllowsTransparency = true,
        Width = 90,
        HorizontalOffset = -90,
        PlacementTarget = _scrollbar,
        Placement = PlacementMode.Relative
      };
      _dataItemsCanvas = new Canvas
      {
        Background = null,
        VerticalAlignment = VerticalAlignment.Stretch,
        HorizontalAlignment = HorizontalAlignment.Stretch
      };
      _coverflowPopup.Child = _dataItemsCanvas;
    }

    #endregion

    #region Properties

    /// <summary>
    /// The items dictionary to create the coverflow items from.
    /// </summary>
    public Dictionary<object, double> ItemsDict
    {
      get
      {
        return _itemsDict;
      }
      set
      {
        if (_itemsDict != null)
        {
          _itemsDict = value;
        }
      }
    }

    #endregion

    #region Event handling

    #region Scroll viewer events

    private void ScrollViewerPositionChanged(object sender, EventArgs eventArgs)
    {
      _coverflowPopup.Height = _scrollbar.ActualHeight;
      // Gives the thumb's value as a fraction of the maximum, e.g. value 50 of maximum 200 gives
      // 0.25; all span boundaries from ItemsDict are compared against it.
      _scrollbarTrackRelativePosition = _scrollbar.Track.Value / _scrollbar.Maximum;

      GenerateLayout();
      // The popup opens only while the left button is held, so scrolling without it updates the
      // layout but does not show the popup.
      if (Mouse.LeftButton == MouseButtonState.Pressed)
      {
        _coverflowPopup.IsOpen = true;
      }
    }

    #endregion

    #region Scrollbar events

    private void ScrollbarMouseLeftButtonUp(object sender, MouseButtonEventArgs eventArgs)
    {
      // Closing is queued on the dispatcher rather than done inside the preview handler, so it
      // runs after the current input processing.
      _scrollbar.Dispatcher.BeginInvoke((Action)delegate
      {
        _coverflowPopup.IsOpen = false;
        _coverflowPopup.IsEnabled = false;
      });
    }

    #endregion

    #endregion

    #region Methods

    private void GenerateLayout()
    {
      // The steps depend on this order: the current item needs the rebuilt list, the slots need
      // the current item, and scaling reads the RelativeSize values that
      // TranslateChosenCoverflowItems writes.
      CalculatePossibleCoverflowItems();
      CalculateCurrentItem();
      CalculateCoverflowItemsToUse();

      TranslateChosenCoverflowItems();
      ScaleChosenCoverflowItems();

      AddItemsToCanvas();
    }

    private void CalculatePossibleCoverflowItems()
    {
      _possibleCoverflowItems.Clear();
      // Each value ends its entry's span and starts the next one, so values 0.3, 0.7 and 1.0 give
      // spans [0, 0.3], [0.3, 0.7] and [0.7, 1.0]; spans only line up when the values rise in
      // enumeration order.
      double startPosition = 0;

      foreach (var kvp in ItemsDict)
      {
        _possibleCoverflowItems.Add(new PatientListPopupCoverflowItem(kvp.Key, startPosition, kvp.Value)
        {
          FontSize = 25,
          FontWeight = FontWeights.Bold
        });

        startPosition = kvp.Value;
      }
    }

    private void CalculateCurrentItem()
    {

      double positionOfLastItem = 0;
      // Picks the first item whose span end is at or past the position; with the spans above,
      // position 0.5 skips the first item and picks the second. positionOfLastItem stays 0 until
      // then, so for positions of 0 or more the inner check holds whenever the outer one does.
      foreach (var item in _possibleCoverflowItems)
      {
        if (_scrollbarTrackRelativePosition <= item.EndOfAppearance)
        {
          if (_scrollbarTrackRelativePosition >= positionOfLastItem)
          {
            _currentItem = item;
            return;
          }

          positionOfLastItem = item.StartOfAppearance;
        }
      }

      // Workaround to prevent null coverflow item.
      if (_currentItem == null)
      {
        // When nothing matches, the previous current item is kept; only if none was ever set is a
        // zero-span placeholder created, and it is not in the list.
        _currentItem = new PatientListPopupCoverflowItem("§", 0, 0);
      }
    }

    private void CalculateCoverflowItemsToUse()
    {
      // An item not in the list, such as the placeholder or one kept from an earlier pass (the
      // list is rebuilt each time), gives -1, so slots 0 to 2 are hidden and list items 0 and 1
      // fill slots 3 and 4.
      int currentItemIndex = _possibleCoverflowItems.IndexOf(_currentItem, 0, _possibleCoverflowItems.Count);
      _coverflowItemsToUse.Clear();

      AddCoverflowItemToUse(currentItemIndex, -2);
      AddCoverflowItemToUse(currentItemIndex, -1);
      AddCoverflowItemToUse(currentItemIndex, 0);
      AddCoverflowItemToUse(currentItemIndex, 1);
      AddCoverflowItemToUse(currentItemIndex, 2);
    }

    private void AddCoverflowItemToUse(int indexCurrentItem, int delta)
    {
      indexCurrentItem += delta;
      if (indexCurrentItem >= 0 && indexCurrentItem < _possibleCoverflowItems.Count)
      {
        var coverflowItemToUse = _possibleCoverflowItems.ElementAt(indexCurrentItem);
        coverflowItemToUse.RelativeDeltaToCurrentItem = delta;
        _coverflowItemsToUse.Add(coverflowItemToUse);
      }
      else
      {
        // Out-of-range neighbours become hidden empty items so the slot count stays five; their
        // delta stays 0, so they are positioned like a current item.
        _coverflowItemsToUse.Add(new PatientListPopupCoverflowItem(string.Empty, 0, 0) {Visibility = Visibility.Hidden});
      }
    }

    private void TranslateChosenCoverflowItems()
    {
      // Runs from 0 at the current item's midpoint to 1 at either end of its span.
      double relativeItemsDelta = CalculateCurrentItemsDelta();

      int itemsCount = _coverflowItemsToUse.Count;
      // Past the midpoint the following items grow and the preceding ones shrink; before it the
      // roles swap. With a delta of 0.5 past the midpoint, slots 0 to 4 get sizes 0.25, 0.58,
      // 0.92, 0.75 and 0.42.
      if (_scrollbarTrackRelativePosition >= _currentItem.MidpointOfAppearance)
      {
        if (itemsCount >= 1)
        {
          _coverflowItemsToUse[0].RelativeSize = 1 - (relativeItemsDelta / 2 + 2) / 3;
        }
        if (itemsCount >= 2)
        {
          _coverflowItemsToUse[1].RelativeSize = 1 - (relativeItemsDelta / 2 + 1) / 3;
        }
        if (itemsCount >= 4)
        {
          _coverflowItemsToUse[3].RelativeSize = 1 - (-relativeItemsDelta / 2 + 1) / 3;
        }
        if (itemsCount >= 5)
        {
          _coverflowItemsToUse[4].RelativeSize = 1 - (-relativeItemsDelta / 2 + 2) / 3;
        }
      }
      else
      {
        if (itemsCount >= 1)
        {
          _coverflowItemsToUse[0].RelativeSize = 1 - (-relativeItemsDelta / 2 + 2) / 3;
        }
        if (itemsCount >= 2)
        {
          _coverflowItemsToUse[1].RelativeSize = 1 - (-relativeItemsDelta / 2 + 1) / 3;
        }
        if (itemsCount >= 4)
        {
          _coverflowItemsToUse[3].RelativeSize = 1 - (relativeItemsDelta / 2 + 1) / 3;
        }
        if (itemsCount >= 5)
        {
          _coverflowItemsToUse[4].RelativeSize = 1 - (relativeItemsDelta / 2 + 2) / 3;
        }
      }

      if (itemsCount >= 3)
      {
        // The current item's size is 1 at its midpoint and 5/6 at either edge.
        _coverflowItemsToUse[2].RelativeSize = 1 - relativeItemsDelta / 2 / 3;
      }

      foreach (var coverflowItem in _coverflowItemsToUse)
      {
        CalculateItemsTopPropertyInCanvas(coverflowItem);
        Canvas.SetLeft(coverflowItem, (1 - coverflowItem.RelativeSize) * MAX_TRANSLATE_OF_LEFT_PROPERTY);
      }
    }

    private double CalculateCurrentItemsDelta()
    {
      // Half the span: for [0.3, 0.7] the midpoint is 0.5 and the half is 0.2, so position 0.6
      // gives 0.1 / 0.2 = 0.5.
      var maxItemDelta = _currentItem.EndOfAppearance - _currentItem.MidpointOfAppearance;
      double itemDelta;

      if (_scrollbarTrackRelativePosition >= _currentItem.MidpointOfAppearance)
      {
        _isCurrentItemInTopHalf = true;
        itemDelta = _scrollbarTrackRelativePosition - _currentItem.MidpointOfAppearance;
      }
      else
      {
        _isCurrentItemInTopHalf = false;
        itemDelta = _currentItem.MidpointOfAppearance - _scrollbarTrackRelativePosition;
      }

      return itemDelta / maxItemDelta;
    }

    private void CalculateItemsTopPropertyInCanvas(PatientListPopupCoverflowItem coverflowItem)
    {
      double deltaItemInPercentage;

      // Earlier neighbours move up and later ones move down by (1 - size) times
      // DISTANCE_BETWEEN_COVERFLOW_ITEMS; the current item moves up past its midpoint and down
      // before it.
      if (coverflowItem.RelativeDeltaToCurrentItem < 0)
      {
        deltaItemInPercentage = -1 + coverflowItem.RelativeSize;
      }
      else if (coverflowItem.RelativeDeltaToCurrentItem > 0)
      {
        deltaItemInPercentage = 1 - coverflowItem.RelativeSize;
      }
      else
      {
        if (_isCurrentItemInTopHalf)
        {
          deltaItemInPercentage = coverflowItem.RelativeSize - 1;
        }
        else
        {
          deltaItemInPercentage = 1 - coverflowItem.RelativeSize;
        }
      }

      // The base follows the thumb over the bar height less 40 pixels; with height 440 and
      // position 0.5 it is 200, so a preceding item of size 2/3 lands at about 173.3.
      double topPosition = _scrollbarTrackRelativePosition * (_scrollbar.ActualHeight - 40) + DISTANCE_BETWEEN_COVERFLOW_ITEMS * deltaItemInPercentage;
      Canvas.SetTop(coverflowItem, topPosition);
    }

    private void ScaleChosenCoverflowItems()
    {
      foreach (var coverflowItem in _coverflowItemsToUse)
      {
        // Reuses RelativeSize; with the default render transform origin the item shrinks toward
        // its top left corner, so the Top and Left set above stay in place.
        double scale = System.Math.Abs(coverflowItem.RelativeSize);
        coverflowItem.RenderTransform = new ScaleTransform(scale, scale);
      }
    }

    private void AddItemsToCanvas()
    {
      _dataItemsCanvas.Children.Clear();

      // Added outermost first and the current item last, so with equal z-index nearer items draw
      // over farther ones and the current item is on top.
      _dataItemsCanvas.Children.Add(_coverflowItemsToUse[0]);
      _dataItemsCanvas.Children.Add(_coverflowItemsToUse[4]);
      _dataItemsCanvas.Children.Add(_coverflowItemsToUse[1]);
      _dataItemsCanvas.Children.Add(_coverflowItemsToUse[3]);
      _dataItemsCanvas.Children.Add(_coverflowItemsToUse[2]);
    }

    #endregion
  }
}
