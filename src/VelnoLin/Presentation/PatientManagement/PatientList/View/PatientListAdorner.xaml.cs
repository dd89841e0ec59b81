/*
 * Draws a coverflow-style strip of patient group labels next to a list's vertical scroll bar,
 * sized and placed to follow the scroll thumb. Group counts arrive through the SliderData
 * dependency property and are turned into cumulative end fractions of the scroll range. Each
 * scroll-bar Scroll event stores the thumb position as a fraction and runs GenerateLayout.
 * GenerateLayout rebuilds one item per group, picks the current one, takes five slots around it,
 * then sets their size, position and scale before putting them on the canvas. Dragging with the
 * left button sets ShowCoverflow to true, and a mouse-up on the scroll bar sets it back to false.
 */
using VelnoLin.Data.Dto;
using VelnoLin.Presentation.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
namespace VelnoLin.Presentation.PatientManagement.PatientList.View
{
	internal partial class PatientListAdorner : UserControl
	{
		public static readonly DependencyProperty ShowCoverflowProperty;

		public static readonly DependencyProperty SliderDataProperty;

		/// <summary>
		/// Thumb position as Track.Value / Maximum: a value of 30 on a maximum of 100 gives 0.3.
		/// Every layout step compares it with the group end fractions.
		/// </summary>
		private double _scrollbarTrackRelativePosition;

		private ObservableVirtualizingStackPanel _virtualizingPanel;

		/// <summary>
		/// Set by CalculateCurrentItemsDelta and read later by CalculateItemsTopPropertyInCanvas,
		/// so the delta must be computed before any top offset.
		/// </summary>
		private bool _isCurrentItemInTopHalf;

		private PatientListCoverflowItemView _currentItemView;

		private readonly List<PatientListCoverflowItemView> _possibleCoverflowItems;

		/// <summary>
		/// Always refilled with exactly five slots, current item at index 2. Out-of-range
		/// neighbours get hidden placeholders.
		/// </summary>
		private readonly List<PatientListCoverflowItemView> _coverflowItemsToUse;

		/// <summary>
		/// Group key paired with the fraction of the scroll range where that group ends. Fractions
		/// rise and the last one is 1.
		/// </summary>
		private List<(string, double)> _sliderData;

		public ScrollViewer ScrollViewer
		{
			get
			{
				ObservableVirtualizingStackPanel observableVirtualizingStackPanel = VirtualizingPanel;
				if (observableVirtualizingStackPanel == null)
				{
					return null;
				}
				return observableVirtualizingStackPanel.ScrollOwner;
			}
		}

		public ScrollBar VerticalScrollBar
		{
			get
			{
				ScrollViewer scrollViewer = ScrollViewer;
				if (scrollViewer == null)
				{
					return null;
				}
				// Finds the named template part of the owning ScrollViewer. Returns null if there
				// is no panel or template, or if the part is not a ScrollBar.
				return scrollViewer.Template?.FindName("PART_VerticalScrollBar", ScrollViewer) as ScrollBar;
			}
		}

		public ObservableVirtualizingStackPanel VirtualizingPanel
		{
			get
			{
				return _virtualizingPanel;
			}
			set
			{
				_virtualizingPanel = value;
			}
		}

		public void UpdateCoverflowPosition()
		{
			_scrollbarTrackRelativePosition = VerticalScrollBar.Track.Value / VerticalScrollBar.Maximum;
			GenerateLayout();
		}

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs eventArgs)
		{
			base.OnPropertyChanged(eventArgs);
			// The SliderData registration has no change callback, so changes are picked up here
			// and converted into _sliderData.
			if (eventArgs.Property.Name == "SliderData")
			{
				AssignSliderData((PatientSliderData[])SliderData);
			}
		}

		private void OnLoaded(object sender, RoutedEventArgs eventArgs)
		{
			ScrollBar scrollBar = VerticalScrollBar;
			if (scrollBar == null)
			{
				return;
			}
			scrollBar.Scroll += OnScroll;
			scrollBar.PreviewMouseUp += OnPreviewMouseUp;
		}

		private void OnUnloaded(object sender, RoutedEventArgs eventArgs)
		{
			ScrollBar scrollBar = VerticalScrollBar;
			if (scrollBar == null)
			{
				return;
			}
			scrollBar.Scroll -= OnScroll;
		}

		private void OnPreviewMouseUp(object sender, MouseButtonEventArgs eventArgs)
		{
			ShowCoverflow = false;
		}

		private void OnScroll(object sender, ScrollEventArgs eventArgs)
		{
			if (!(sender is ScrollBar))
			{
				return;
			}
			UpdateCoverflowPosition();
			// The strip appears only while the left button is held during a scroll, which is a
			// thumb drag. OnPreviewMouseUp hides it again.
			if (Mouse.LeftButton == MouseButtonState.Pressed)
			{
				ShowCoverflow = true;
			}
		}

		public bool ShowCoverflow
		{
			get
			{
				return (bool)GetValue(ShowCoverflowProperty);
			}
			set
			{
				SetValue(ShowCoverflowProperty, value);
			}
		}

		public IEnumerable<PatientSliderData> SliderData
		{
			get
			{
				return (PatientSliderData[])GetValue(SliderDataProperty);
			}
			set
			{
				// The cast means a non-array sequence throws InvalidCastException.
				SetValue(SliderDataProperty, (PatientSliderData[])value);
			}
		}

		/// <summary>
		/// The order matters. Each step reads what the one before it produced, and the scale step
		/// uses the RelativeSize set by the translate step.
		/// </summary>
		private void GenerateLayout()
		{
			_dataItemsCanvas.Children.Clear();
			if (_sliderData.Count <= 0)
			{
				return;
			}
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
			double startOfAppearance = 0.0;
			// Each group spans from the previous end to its own end. Ends 0.2, 0.5, 1.0 give spans
			// [0,0.2], [0.2,0.5] and [0.5,1.0].
			foreach (var (groupKey, endOfAppearance) in _sliderData)
			{
				_possibleCoverflowItems.Add(new PatientListCoverflowItemView(groupKey, startOfAppearance, endOfAppearance));
				startOfAppearance = endOfAppearance;
			}
		}

		private void CalculateCurrentItem()
		{
			double startOfAppearance = 0.0;
			foreach (PatientListCoverflowItemView itemView in _possibleCoverflowItems)
			{
				// The local start stays 0 here, so this selects the first item whose end is at or
				// past the position. At 0.3 with the spans above, that is the second item.
				if (_scrollbarTrackRelativePosition <= itemView.EndOfAppearance)
				{
					if (_scrollbarTrackRelativePosition >= startOfAppearance)
					{
						_currentItemView = itemView;
						return;
					}
					startOfAppearance = itemView.StartOfAppearance;
				}
			}
		}

		private void CalculateCoverflowItemsToUse()
		{
			int indexCurrentItem = _possibleCoverflowItems.IndexOf(_currentItemView, 0, _possibleCoverflowItems.Count);
			_coverflowItemsToUse.Clear();
			AddCoverflowItemToUse(indexCurrentItem, -2);
			AddCoverflowItemToUse(indexCurrentItem, -1);
			AddCoverflowItemToUse(indexCurrentItem, 0);
			AddCoverflowItemToUse(indexCurrentItem, 1);
			AddCoverflowItemToUse(indexCurrentItem, 2);
		}

		private void AddCoverflowItemToUse(int indexCurrentItem, int delta)
		{
			indexCurrentItem += delta;
			if (indexCurrentItem >= 0 && indexCurrentItem < _possibleCoverflowItems.Count)
			{
				PatientListCoverflowItemView patientListCoverflowItemView = _possibleCoverflowItems.ElementAt(indexCurrentItem);
				// The sign of delta tells CalculateItemsTopPropertyInCanvas whether to shift the
				// item up or down.
				patientListCoverflowItemView.RelativeDeltaToCurrentItem = delta;
				_coverflowItemsToUse.Add(patientListCoverflowItemView);
				return;
			}
			_coverflowItemsToUse.Add(new PatientListCoverflowItemView(string.Empty, 0.0, 0.0)
			{
				Visibility = Visibility.Hidden
			});
		}

		private void TranslateChosenCoverflowItems()
		{
			double currentItemsDelta = CalculateCurrentItemsDelta();
			int count = _coverflowItemsToUse.Count;
			if (_scrollbarTrackRelativePosition >= _currentItemView.MidpointOfAppearance)
			{
				if (count >= 1)
				{
					// Past the midpoint, items before the current one shrink and items after it
					// grow as the delta d goes from 0 to 1. The slot two before drops from 1/3 to
					// 1/6, and the slot one after rises from 2/3 to 5/6. That matches the current
					// item's 5/6 at d=1, so the two hand off at the same size.
					_coverflowItemsToUse[0].RelativeSize = 1.0 - (currentItemsDelta / 2.0 + 2.0) / 3.0;
				}
				if (count >= 2)
				{
					_coverflowItemsToUse[1].RelativeSize = 1.0 - (currentItemsDelta / 2.0 + 1.0) / 3.0;
				}
				if (count >= 4)
				{
					_coverflowItemsToUse[3].RelativeSize = 1.0 - (0.0 - currentItemsDelta / 2.0 + 1.0) / 3.0;
				}
				if (count >= 5)
				{
					_coverflowItemsToUse[4].RelativeSize = 1.0 - (0.0 - currentItemsDelta / 2.0 + 2.0) / 3.0;
				}
			}
			else
			{
				if (count >= 1)
				{
					_coverflowItemsToUse[0].RelativeSize = 1.0 - (0.0 - currentItemsDelta / 2.0 + 2.0) / 3.0;
				}
				if (count >= 2)
				{
					_coverflowItemsToUse[1].RelativeSize = 1.0 - (0.0 - currentItemsDelta / 2.0 + 1.0) / 3.0;
				}
				if (count >= 4)
				{
					_coverflowItemsToUse[3].RelativeSize = 1.0 - (currentItemsDelta / 2.0 + 1.0) / 3.0;
				}
				if (count >= 5)
				{
					_coverflowItemsToUse[4].RelativeSize = 1.0 - (currentItemsDelta / 2.0 + 2.0) / 3.0;
				}
			}
			if (count >= 3)
			{
				_coverflowItemsToUse[2].RelativeSize = 1.0 - currentItemsDelta / 2.0 / 3.0;
			}
			foreach (PatientListCoverflowItemView item in _coverflowItemsToUse)
			{
				CalculateItemsTopPropertyInCanvas(item);
				// Smaller items move right. A size of 0.5 gives a left offset of 65.
				Canvas.SetLeft(item, (1.0 - item.RelativeSize) * 130.0);
			}
		}

		private double CalculateCurrentItemsDelta()
		{
			// The delta is the distance from the midpoint as a share of end minus midpoint. With
			// end 0.5, midpoint 0.35 and position 0.425, the result is 0.075 / 0.15 = 0.5.
			double halfLength = _currentItemView.EndOfAppearance - _currentItemView.MidpointOfAppearance;
			double distance;
			if (_scrollbarTrackRelativePosition >= _currentItemView.MidpointOfAppearance)
			{
				_isCurrentItemInTopHalf = true;
				distance = _scrollbarTrackRelativePosition - _currentItemView.MidpointOfAppearance;
			}
			else
			{
				_isCurrentItemInTopHalf = false;
				distance = _currentItemView.MidpointOfAppearance - _scrollbarTrackRelativePosition;
			}
			return distance / halfLength;
		}

		private void CalculateItemsTopPropertyInCanvas(PatientListCoverflowItemView coverflowItemView)
		{
			double offsetFactor;
			if (coverflowItemView.RelativeDeltaToCurrentItem < 0.0)
			{
				offsetFactor = -1.0 + coverflowItemView.RelativeSize;
			}
			else if (coverflowItemView.RelativeDeltaToCurrentItem > 0.0)
			{
				offsetFactor = 1.0 - coverflowItemView.RelativeSize;
			}
			else if (_isCurrentItemInTopHalf)
			{
				offsetFactor = coverflowItemView.RelativeSize - 1.0;
			}
			else
			{
				offsetFactor = 1.0 - coverflowItemView.RelativeSize;
			}
			// The base top follows the thumb inside the bar height less 40. Earlier items rise and
			// later ones sink by 80 times their shrink. With position 0.5 and height 440, the base
			// is 200, and a previous item of size 0.5 lands at 160.
			double top = _scrollbarTrackRelativePosition * (VerticalScrollBar.ActualHeight - 40.0) + 80.0 * offsetFactor;
			Canvas.SetTop(coverflowItemView, top);
		}

		private void ScaleChosenCoverflowItems()
		{
			foreach (PatientListCoverflowItemView item in _coverflowItemsToUse)
			{
				// Scales uniformly by the size's magnitude.
				double scale = Math.Abs(item.RelativeSize);
				item.RenderTransform = new ScaleTransform(scale, scale);
			}
		}

		private void AddItemsToCanvas()
		{
			_dataItemsCanvas.Children.Clear();
			// In a Canvas, later children draw above earlier ones at equal ZIndex. Adding the
			// outer slots first and the current slot last keeps the current item on top. This
			// relies on there being five slots.
			_dataItemsCanvas.Children.Add(_coverflowItemsToUse[0]);
			_dataItemsCanvas.Children.Add(_coverflowItemsToUse[4]);
			_dataItemsCanvas.Children.Add(_coverflowItemsToUse[1]);
			_dataItemsCanvas.Children.Add(_coverflowItemsToUse[3]);
			_dataItemsCanvas.Children.Add(_coverflowItemsToUse[2]);
		}

		private void AssignSliderData(PatientSliderData[] sliderData)
		{
			if (sliderData == null)
			{
				sliderData = new PatientSliderData[0];
			}
			// Converts counts to cumulative end fractions. Counts 2, 3 and 5 (sum 10) give 0.2,
			// 0.5 and 1.0. A null input becomes empty, and GenerateLayout then draws nothing.
			double sum = sliderData.Sum((PatientSliderData entry) => entry.GroupCount);
			double cumulativeCount = 0.0;
			_sliderData.Clear();
			foreach (PatientSliderData patientSliderData in sliderData)
			{
				double groupEndCount = (double)patientSliderData.GroupCount + cumulativeCount;
				double endFraction = groupEndCount / sum;
				cumulativeCount = groupEndCount;
				_sliderData.Add((patientSliderData.GroupKey, endFraction));
			}
		}

		static PatientListAdorner()
		{
			ShowCoverflowProperty = DependencyProperty.Register("ShowCoverflow", typeof(bool), typeof(PatientListAdorner), new PropertyMetadata(false));
			SliderDataProperty = DependencyProperty.Register("SliderData", typeof(PatientSliderData[]), typeof(PatientListAdorner), new PropertyMetadata((PropertyChangedCallback)null));
		}
	}
}
