using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace VelnoLin.Presentation.Controls
{
	/// <summary>
	/// Lays the elements of a plain Grid out in one row or one column, with an Auto cell holding a
	/// GridSplitter between each pair of neighbours.
	/// </summary>
	class ResizableGridViewModel
	{
		private readonly Grid _grid;

		Orientation _orientation;
		readonly ObservableCollection<UIElement> _items = new ObservableCollection<UIElement>();

		public ResizableGridViewModel(Grid grid)
		{
			_items.CollectionChanged += ItemsCollectionChanged;
			_grid = grid;
			InitializeGrid(_grid);
		}

		public Orientation Orientation
		{
			get { return _orientation; }
			set
			{
				_orientation = value;
				UpdateLayout();
			}
		}

		internal ObservableCollection<UIElement> GetChildren
		{
			get { return _items; }
		}

		/// <summary>
		/// Always clears before building. BuildLayout adds definitions without checking for old
		/// ones, so skipping the clear would stack cells on top of each other.
		/// </summary>
		public void UpdateLayout()
		{
			ClearLayout();
			BuildLayout();
		}

		private static void InitializeGrid(FrameworkElement grid)
		{
			grid.HorizontalAlignment = HorizontalAlignment.Stretch;
			grid.VerticalAlignment = VerticalAlignment.Stretch;
		}

		void ItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					{
						// Only the first new item is added to the grid. A single Add event that
						// carries several items puts just the first one on screen.
						var toInsert = (FrameworkElement)e.NewItems[0];
						_grid.Children.Add(toInsert);
					}
					break;

				case NotifyCollectionChangedAction.Remove:

					foreach (object item in e.OldItems)
					{
						_grid.Children.Remove((UIElement)item);
					}
					break;

				case NotifyCollectionChangedAction.Reset:
					// Reset clears the grid's own children, splitters included. The layout is then
					// rebuilt from what remains in the grid, not from _items.
					_grid.Children.Clear();
					break;
			}

			// Update the layout after every change.
			UpdateLayout();
		}

		private void AddColumnSplitter()
		{
			var current = new ColumnDefinition { Width = GridLength.Auto };
			_grid.ColumnDefinitions.Add(current);

			// Add a GridSplitter to the current cell.
			var splitter = new GridSplitter
							{
								ResizeDirection = GridResizeDirection.Columns,
								HorizontalAlignment = HorizontalAlignment.Center,
								VerticalAlignment = VerticalAlignment.Stretch,
								Focusable = false,
							};

			// Spans two rows, but this class only ever defines columns in horizontal mode, so the
			// span reaches no cell that exists.
			splitter.SetValue(Grid.RowSpanProperty, 2);
			splitter.Width = 3;
			splitter.SetValue(Grid.ColumnProperty, _grid.ColumnDefinitions.Count - 1);
			splitter.SetValue(Grid.RowProperty, 0);
			_grid.Children.Add(splitter);
		}

		private void AddRowSplitter()
		{
			var current = new RowDefinition { Height = GridLength.Auto };
			_grid.RowDefinitions.Add(current);

			// Add a GridSplitter to the current cell.
			var splitter = new GridSplitter
							 {
								 ResizeDirection = GridResizeDirection.Rows,
								 HorizontalAlignment = HorizontalAlignment.Stretch,
								 VerticalAlignment = VerticalAlignment.Center,
								 Focusable = false
							 };

			splitter.SetValue(Grid.ColumnSpanProperty, 2);
			splitter.Height = 3;
			splitter.SetValue(Grid.RowProperty, _grid.RowDefinitions.Count - 1);
			splitter.SetValue(Grid.ColumnProperty, 0);
			_grid.Children.Add(splitter);
		}

		private void PlaceItemHorizontally(DependencyObject item)
		{
			var columnDefinition = new ColumnDefinition();
			columnDefinition.Width = new GridLength(1000, GridUnitType.Star);

			_grid.ColumnDefinitions.Add(columnDefinition);

			item.SetValue(Grid.ColumnProperty, _grid.ColumnDefinitions.Count - 1);
			item.SetValue(Grid.RowProperty, 0);
		}

		private void PlaceItemVertically(DependencyObject item)
		{
			var rowDefinition = new RowDefinition();
			rowDefinition.Height = new GridLength(1000, GridUnitType.Star);

			_grid.RowDefinitions.Add(rowDefinition);

			item.SetValue(Grid.RowProperty, _grid.RowDefinitions.Count - 1);
			item.SetValue(Grid.ColumnProperty, 0);
		}

		private void BuildLayout()
		{
			// Takes a snapshot because the Add*Splitter calls add to _grid.Children during the
			// loop. The snapshot holds only non-splitter elements, since ClearLayout ran first.
			var originalControls = _grid.Children.Cast<UIElement>().ToList();

			bool addColumnSeparator = false;

			// Add the other cells and their corresponding GridSplitter windows.
			foreach (var child in originalControls)
			{
				// Put an actual element in the next column.
				if (_orientation == Orientation.Horizontal)
				{
					// Add the column splitter if appropriate.
					if (addColumnSeparator) AddColumnSplitter();

					// Initialize the newly created cell.
					PlaceItemHorizontally(child);
				}
				else
				{
					// Add the row splitter if appropriate.
					if (addColumnSeparator) AddRowSplitter();

					// Initialize the newly create cell.
					PlaceItemVertically(child);
				}

				// From now on we'll need a new column for the splitter.
				addColumnSeparator = true;
			}

			// Make the ColumnWidth or RowHeight of the last cell huge to contain it and compress the other cells.
			if (_grid.ColumnDefinitions.Count > 0)
			{
				// The last cell gets 1001* against 1000* for the others, so it is slightly larger.
				_grid.ColumnDefinitions.Last().Width = new GridLength(1001, GridUnitType.Star);
			}

			// Make the RowHeight of the last cell huge to contain it and compress the other cells.
			if (_grid.RowDefinitions.Count > 0)
			{
				_grid.RowDefinitions.Last().Height = new GridLength(1001, GridUnitType.Star);
			}
		}

		private void ClearLayout()
		{
			// Remove all column definitions.
			if (_grid.ColumnDefinitions.Count > 0)
			{
				_grid.ColumnDefinitions.RemoveRange(0, _grid.ColumnDefinitions.Count);
			}

			// Remove all row definitions.
			if (_grid.RowDefinitions.Count > 0)
			{
				_grid.RowDefinitions.RemoveRange(0, _grid.RowDefinitions.Count);
			}

			// Remove all existing splitters prior to repositioning.
			foreach (var splitter in _grid.Children.OfType<GridSplitter>().ToList())
			{
				// A ToList copy is used because the collection cannot be changed while it is being
				// enumerated.
				_grid.Children.Remove(splitter);
			}

			// Clear column and row positions and spans.
			foreach (UIElement element in _grid.Children)
			{
				// Resets the attached positions so that no stale index is left on an element from
				// the other orientation.
				element.SetValue(Grid.ColumnProperty, 0);
				element.SetValue(Grid.RowProperty, 0);
				element.SetValue(Grid.ColumnSpanProperty, 1);
				element.SetValue(Grid.RowSpanProperty, 1);
			}
		}
	}
}
