/*
 * Finds a list's vertical scrollbar and scroll viewer by walking its visual tree, and turns a
 * string-to-count table into cumulative positions along the scrollbar. UpdateDataAsync awaits the
 * table and converts each entry to a coverflow item. It then gives the popup coverflow each item's
 * end position as a fraction of the total count. A second table of unnormalized running counts is
 * built at most once, on a scroll that finds a scroll viewer, and maps a scroll location back to
 * an item's content. The scroll viewer is looked up when first needed and then cached.
 */
namespace VelnoLin.Presentation.PatientManagement
{
   using System;
   using System.Collections.Generic;
   using System.Linq;
   using System.Windows;
   using System.Windows.Controls;
   using System.Windows.Controls.Primitives;
   using System.Windows.Media;
   using System.Threading.Tasks;

   public class PatientListScrollbar
   {
      #region Fields

      /// <summary>
      /// Maps each item to the running total of counts up to and including it; built by
      /// AnalyzePercentileLetterBeginning and read by GetLetterBySpecificScrollLocation.
      /// </summary>
      private Dictionary<PatientListPopupCoverflowItemData, double> _letterListWithPositionsInRelationToScrollbar;
      private PatientListPopupCoverflow _popupCoverflow;
      private ScrollBar _scrollbar;
      private IList<PatientListPopupCoverflowItemData> _itemCoverList;
      private ScrollViewer _scrollViewer;
      /// <summary>
      /// Set by GetScrollbar on its first matching bar and never reset, so it changes which match
      /// later searches return.
      /// </summary>
      private bool _isSecondScrollViewer;
      private bool _hasAnalyzedLetterAppearance;
      private double _scrollViewerPosition;
      private readonly FrameworkElement _list;

      #endregion
      #region Constructors

      public PatientListScrollbar(FrameworkElement list)
      {

         this._list = list;
         Init();
      }

      #endregion

      #region properties & helpers

      /// <summary>
      /// When no scrollbar is found, no popup is created; UpdateDataAsync calls this again later.
      /// </summary>
      private void Init()
      {
         this._scrollbar = GetScrollbar(this._list, "PART_VerticalScrollBar");

         if (this._scrollbar == null)
         {
            return;
         }

         this._popupCoverflow = new PatientListPopupCoverflow(_scrollbar);
      }

      private ScrollBar ScrollBar
      {
         get
         {
            return this._scrollbar;
         }
         set
         {
            this._scrollbar = value;
         }
      }

      private ScrollViewer ScrollViewer
      {
         get
         {
            return this._scrollViewer;
         }
         set
         {
            this._scrollViewer = value;
         }
      }

      private double ScrollViewerPosition
      {
         get
         {
            return this._scrollViewerPosition;
         }
         set
         {
            this._scrollViewerPosition = value;
         }
      }

      #endregion

      #region public functions

      /// <summary>
      /// The scroll viewer search starts from the list's first visual child, so a list without
      /// children makes this call do nothing.
      /// </summary>
      public void ScrollToFirstItem()
      {
         if (this.ScrollViewer == null)
         {
            if (VisualTreeHelper.GetChildrenCount(this._list) == 0)
            {
               return;
            }
            this.ScrollViewer = this.FindDataGridScrollViewer();
         }

         this.ScrollViewer?.ScrollToVerticalOffset(0);
      }

      public async void UpdateDataAsync(Task<IDictionary<string, int>> sliderDictionaryTask)
      {
         if (sliderDictionaryTask == null)
            return;

         await sliderDictionaryTask;
         var sliderDictionary = sliderDictionaryTask.Result;

         if (this._scrollbar == null)
         {
            // Runs again when construction found no scrollbar. If there is still none, or the
            // table is null, the data is dropped.
            Init();
         }

         if (this._scrollbar == null)
         {
            return;
         }

         if (sliderDictionary == null)
         {
            return;
         }

         this._itemCoverList = this.ConvertDataToViewModels(sliderDictionary);

         if (this._popupCoverflow != null)
         {
            this._popupCoverflow.ItemsDict = AnalyzePositionOfObjectEndingInPixel(this._itemCoverList);
         }
      }

      private void PatientListDataGridScroll(object sender, ScrollEventArgs e)
      {
         if (this.ScrollViewer == null)
         {
            this.ScrollViewer = this.FindDataGridScrollViewer();
         }

         // The running-count table is built only once a scroll viewer has been found; the scroll
         // event is marked handled in every case.
         if (this._hasAnalyzedLetterAppearance == false && this.ScrollViewer != null)
            AnalyzePercentileLetterBeginning();

         e.Handled = true;
      }

      #endregion

      #region helpers

      /// <summary>
      /// Walks the entries in enumeration order, treating each value as the end of a range that
      /// starts at the previous value. With running totals 2, 5 and 10, a location of 3 falls in
      /// [2, 5) and returns the second item's content. A location below 0, or at or above the last
      /// total, returns an empty string.
      /// </summary>
      private string GetLetterBySpecificScrollLocation(double scrollLocation)
      {
         var text = string.Empty;
         double prevPosition = 0;
         foreach (var pair in this._letterListWithPositionsInRelationToScrollbar.Keys)
         {
            double pos;
            this._letterListWithPositionsInRelationToScrollbar.TryGetValue(pair, out pos);
            if (scrollLocation < pos && scrollLocation >= prevPosition)
            {
               text = pair.Content;
            }
            prevPosition = pos;
         }
         return text;
      }

      private void AnalyzePercentileLetterBeginning()
      {
         if (this._letterListWithPositionsInRelationToScrollbar != null)
         {
            return;
         }

         this._letterListWithPositionsInRelationToScrollbar = new Dictionary<PatientListPopupCoverflowItemData, double>();

         // Running total carried from item to item: counts 2, 3 and 5 store 2, 5 and 10.
         double scrollingUnitNumber = 0;

         foreach (PatientListPopupCoverflowItemData elem in this._itemCoverList)
         {
            double scrollBarLeverPosition = elem.Count;

            scrollBarLeverPosition += scrollingUnitNumber;
            this._letterListWithPositionsInRelationToScrollbar.Add(elem, scrollBarLeverPosition);
            scrollingUnitNumber = scrollBarLeverPosition;

         }
         this._hasAnalyzedLetterAppearance = true;
      }

      /// <summary>
      /// Divides the same running totals by the overall count, giving each item's end as a
      /// fraction: counts 2, 3 and 5 give 0.2, 0.5 and 1.0. If every count is zero the divisions
      /// yield NaN. Keys are the items' Content values, so two items with equal Content make Add
      /// throw.
      /// </summary>
      private Dictionary<object, double> AnalyzePositionOfObjectEndingInPixel(IList<PatientListPopupCoverflowItemData> sortCriterionItemList)
      {

         var itemDict = new Dictionary<object, double>();

         double count = 0;
         double globalCount;

         foreach (PatientListPopupCoverflowItemData elem in sortCriterionItemList)
         {
            count += elem.Count;
         }

         globalCount = 0;

         foreach (PatientListPopupCoverflowItemData elem in sortCriterionItemList)
         {
            var signPosition = elem.Count + globalCount;

            var pixelPosition = signPosition / count;

            globalCount = signPosition;

            itemDict.Add(elem.Content, pixelPosition);
         }

         return itemDict;
      }

      private void ScrollTimerCallback(object state)
      {
         // Invoke runs the delegate synchronously on the scrollbar's dispatcher thread, so the
         // calling thread waits until the lookup and console output finish.
         this.ScrollBar.Dispatcher.Invoke(
            new Action(
               delegate
               {
                  if (this.ScrollViewer == null)
                     return;

                  Console.WriteLine("Loading data...");
                  Console.WriteLine(this.GetLetterBySpecificScrollLocation(this.ScrollViewerPosition));
               }));
      }

      private void ScrollbarSizeChanged(object sender, SizeChangedEventArgs e)
      {
         if (this._popupCoverflow != null && this._itemCoverList != null)
            this._popupCoverflow.ItemsDict = AnalyzePositionOfObjectEndingInPixel(this._itemCoverList);

         // The handler unsubscribes itself after running, so positions are recomputed only on the
         // first size change after it is attached.
         if (this._scrollbar != null)
            this._scrollbar.SizeChanged -= ScrollbarSizeChanged;

      }

      /// <summary>
      /// Depth-first search by name. The first matching bar sets _isSecondScrollViewer and yields
      /// null from its own level, and the search then goes on through the remaining siblings of
      /// outer levels and returns the next match. On later calls the flag is already set, so the
      /// first match found is returned.
      /// </summary>
      private ScrollBar GetScrollbar(DependencyObject parent, string name)
      {
         for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
         {
            DependencyObject child = VisualTreeHelper.GetChild(parent, i);

            var scrollBar = child as ScrollBar;

            if (scrollBar != null && scrollBar.Name == name)
            {
               if (this._isSecondScrollViewer == true)
               {
                  return scrollBar;
               }

               this._isSecondScrollViewer = true;
               // If this first match is a direct child of the element the search started from, the
               // whole call returns null.
               return null;
            }

            var foundScrollBar = GetScrollbar(child, name);

            if (foundScrollBar != null)
            {
               return foundScrollBar;
            }
         }
         return null;
      }

      /// <summary>
      /// Follows only the first-child chain below the list's first child and returns the first
      /// ScrollViewer it meets; reaching a leaf yields null. The caller must make sure the list has
      /// at least one visual child.
      /// </summary>
      private ScrollViewer FindDataGridScrollViewer()
      {
         DependencyObject border = VisualTreeHelper.GetChild(this._list, 0);
         while (border != null)
         {
            if (VisualTreeHelper.GetChildrenCount(border) == 0)
            {
               border = null;
               continue;
            }

            border = VisualTreeHelper.GetChild(border, 0);

            if (border is ScrollViewer viewer)
            {
               return viewer;
            }
         }

         return null;
      }

      /// <summary>
      /// Creates one item per dictionary entry in enumeration order, and the cumulative positions
      /// computed later follow that order.
      /// </summary>
      private IList<PatientListPopupCoverflowItemData> ConvertDataToViewModels(IDictionary<string, int> sliderDictionary)
      {
         var viewModelList = new List<PatientListPopupCoverflowItemData>();

         if (sliderDictionary == null)
            return viewModelList;

         viewModelList.AddRange(sliderDictionary.Select(elem => new PatientListPopupCoverflowItemData(elem.Key, elem.Value)));

         return viewModelList;
      }
      #endregion
   }
}
