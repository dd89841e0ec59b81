/*
 * Lets XAML authors list children, and optionally row or column definitions, in this control's own
 * collections, then rebuilds the real Grid so that each child gets its own cell with a thin
 * GridSplitter between neighbours. Any change to those collections, to Orientation, or the Loaded
 * event calls DoUpdateLayout. That method clears the base grid and hands the work to
 * ProcessLayout, which lays out content cells at even indices and Auto splitter cells at odd
 * indices. Nothing is laid out until the control is loaded. Column splitters also pin the other
 * star columns to pixel widths while the mouse is over them, and restore them when it leaves.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools;

namespace VelnoLin.Presentation.Controls
{
	/// <summary>
	/// XAML content goes into the Children collection declared below, not into Grid's own panel
	/// children.
	/// </summary>
	[ContentProperty("Children")]
	public class ResizableGrid : Grid
	{
		// Using a DependencyProperty as the backing store for Orientation.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(ResizableGrid), new UIPropertyMetadata(Orientation.Horizontal,
			(s, e) => ((ResizableGrid)s).DoUpdateLayout(false)));

		// Using a DependencyProperty as the backing store for ColumnMinWidth.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty ColumnMinWidthProperty = DependencyPropertyUtil.Register<double, ResizableGrid>(o => o.ColumnMinWidth, double.NaN);

		// Using a DependencyProperty as the backing store for RowMinHeight.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty RowMinHeightProperty = DependencyPropertyUtil.Register<double, ResizableGrid>(o => o.RowMinHeight, double.NaN);
		/// <summary>
		/// Thickness given to every splitter created here: Width for column splitters, Height for
		/// row splitters.
		/// </summary>
		private const double SplitterDimension = 3;

		/// <summary>
		/// Note: to prevent child drag&amp;drop 'overlay' issue (when mouse moving fast) keep margins at 0
		/// </summary>
		public ResizableGrid()
		{
			HorizontalAlignment = HorizontalAlignment.Stretch;
			VerticalAlignment = VerticalAlignment.Stretch;

			// Child changes and the Loaded event pass childrenChanged true, so the base children
			// are rebuilt; definition and orientation changes keep the children and only swap
			// splitters.
			_children.CollectionChanged += (s, e) =>
            {
                // Before load, new children are attached as logical and visual children of this
                // control. ProcessLayout detaches them again before moving them into
                // base.Children, since a WPF element can have only one visual parent.
                if (!IsLoaded)
                {
                    if (e.NewItems != null)
                    {
                        // ReSharper disable once ReturnValueOfPureMethodIsNotUsed
                        e.NewItems.OfType<UIElement>().ToList().ForEach(it =>
                        {
                            AddLogicalChild(it);
                            AddVisualChild(it);
                        });
                    }
                }

                DoUpdateLayout(true);
			};
			_rowDefinitions.CollectionChanged += (s, e) => DoUpdateLayout(false);
			_columnDefinitions.CollectionChanged += (s, e) => DoUpdateLayout(false);
			Loaded += (s, e) => DoUpdateLayout(true);
		}

		private readonly ObservableCollection<UIElement> _children = new ObservableCollection<UIElement>();
		private readonly ObservableCollection<RowDefinition> _rowDefinitions = new ObservableCollection<RowDefinition>();
		private readonly ObservableCollection<ColumnDefinition> _columnDefinitions = new ObservableCollection<ColumnDefinition>();

		/// <summary>
		/// Indices of base columns that SplitterOnMouseEnter pinned to pixels;
		/// SplitterOnDragCompleted reads them and then empties the list.
		/// </summary>
		private readonly List<int> _columnsToRestore = new List<int>();

		public Orientation Orientation
		{
			get { return (Orientation)GetValue(OrientationProperty); }
			set { SetValue(OrientationProperty, value); }
		}
        public double ColumnMinWidth
        {
            get { return (double)GetValue(ColumnMinWidthProperty); }
            set { SetValue(ColumnMinWidthProperty, value); }
        }

        public double RowMinHeight
        {
            get { return (double) GetValue(RowMinHeightProperty); }
            set { SetValue(RowMinHeightProperty, value); }
        }
        
        /// <summary>
        /// These three properties hide Grid's collections of the same names, so code in this class
        /// reaches the real grid only through base.
        /// </summary>
        public ObservableCollection<UIElement> Children
		{
			get { return _children; }
		}
		public ObservableCollection<RowDefinition> RowDefinitions
		{
			get { return _rowDefinitions; }
		}
		public ObservableCollection<ColumnDefinition> ColumnDefinitions
		{
			get { return _columnDefinitions; }
		}

		private void DoUpdateLayout(bool childrenChanged)
		{
			// Every change before load is ignored here; the Loaded handler then runs one full pass
			// with childrenChanged true.
			if (!IsLoaded) return;

			base.ColumnDefinitions.Clear();
			base.RowDefinitions.Clear();

			if (childrenChanged)
			{
				base.Children.Clear();
			}
			else
			{
				// Eliminate all splitters.
                // ReSharper disable once ReturnValueOfPureMethodIsNotUsed
				base.Children.OfType<GridSplitter>().ToList().ForEach(base.Children.Remove);
			}

			if (Orientation == Orientation.Horizontal)
            {
				ProcessLayout(ColumnDefinitions, d =>
				{
					// Count is read before the Add, so it equals the new definition's index.
					// MinWidth therefore goes only to even, content columns and never to the Auto
					// splitter columns.
					if (!double.IsNaN(ColumnMinWidth) && base.ColumnDefinitions.Count % 2 == 0)
                    {
						d.MinWidth = ColumnMinWidth;
                    }
					base.ColumnDefinitions.Add(d);
                }
                ,
					gridLength => new ColumnDefinition { Width = gridLength },
					(it, i) => Grid.SetColumn(it, i),
					base.ColumnDefinitions,
					CreateSplitter, childrenChanged);
			}
			else
			{
				ProcessLayout(RowDefinitions, d =>
				{
					if (!double.IsNaN(RowMinHeight) && base.RowDefinitions.Count % 2 == 0)
					{
						d.MinHeight = RowMinHeight;
					}
					base.RowDefinitions.Add(d);
                },
					gridLength => new RowDefinition { Height = gridLength },
					(it, i) => Grid.SetRow(it, i),
					base.RowDefinitions,
					() => new GridSplitter
					{
						Height = SplitterDimension,
						ResizeDirection = GridResizeDirection.Rows,
						HorizontalAlignment = HorizontalAlignment.Stretch,
						Focusable = false,
						ResizeBehavior = GridResizeBehavior.PreviousAndNext
					}, childrenChanged);
			}
		}

		/// <summary>
		/// Only column splitters get the mouse handlers, so the pin-and-restore behaviour applies
		/// to columns and never to rows.
		/// </summary>
		private GridSplitter CreateSplitter()
		{
			var splitter = new GridSplitter
			{
				Width = SplitterDimension,
				ResizeDirection = GridResizeDirection.Columns,
				VerticalAlignment = VerticalAlignment.Stretch,
				Focusable = false,
				ResizeBehavior = GridResizeBehavior.PreviousAndNext
			};
            splitter.MouseEnter += SplitterOnMouseEnter;
            splitter.MouseLeave += SplitterOnDragCompleted;
			return splitter;
		}
	  
        private void SplitterOnMouseEnter(object sender, MouseEventArgs mouseEventArgs)
		{
			var columnsToAvoid = new List<int>();
			var splitter = sender as GridSplitter;
			if (splitter == null) return;
			// Add columns that should not change
			var splitterColumn = Grid.GetColumn(splitter);
			// The cells on either side of the splitter stay star-sized so that the splitter can
			// resize them.
			columnsToAvoid.Add(splitterColumn + 1);
			columnsToAvoid.Add(splitterColumn - 1);
			// Add vertical splitter columns
            // ReSharper disable once ReturnValueOfPureMethodIsNotUsed
			base.Children.OfType<GridSplitter>().Where(s => s.ResizeDirection == GridResizeDirection.Columns).ToList()
				.ForEach(s => columnsToAvoid.Add(Grid.GetColumn(s)));

			// For the other columns, specify the width in pixels explicitly.
			for (int i = 0; i < base.ColumnDefinitions.Count; i++)
			{
				if (!columnsToAvoid.Contains(i))
				{
					// Pixel and Auto columns are left untouched; only star columns are pinned and
					// recorded.
					if (base.ColumnDefinitions[i].Width.IsStar)
					{
						_columnsToRestore.Add(i);
						base.ColumnDefinitions[i].Width = new GridLength(base.ColumnDefinitions[i].ActualWidth, GridUnitType.Pixel);
					}
				}
			}
		}

        /// <summary>
        /// Runs on MouseLeave. Turns the pinned columns back into star widths in proportion to
        /// their actual size, scaled against the star columns that remain. Example: remaining stars
        /// total 3* over 300 px and a pinned column is 150 px wide, so it becomes 1.5*. If no star
        /// column remains, each pinned column takes its actual width as its star weight.
        /// </summary>
        private void SplitterOnDragCompleted(object sender, MouseEventArgs mouseEventArgs)
		{
			//Restore star columns to their relative widths.
			double totalStarWidths = base.ColumnDefinitions.Where(c => c.Width.IsStar).Sum(c => c.Width.Value);
			double totalStarWidthsActual = base.ColumnDefinitions.Where(c => c.Width.IsStar).Sum(c => c.ActualWidth);

			foreach (int i in _columnsToRestore)
			{
				// The total covers only columns that are still star-sized after pinning, namely
				// the two beside the splitter.
				double proportionalWidth = totalStarWidthsActual > 0
					? base.ColumnDefinitions[i].ActualWidth / totalStarWidthsActual * totalStarWidths
					: base.ColumnDefinitions[i].ActualWidth;
				base.ColumnDefinitions[i].Width = new GridLength(proportionalWidth, GridUnitType.Star);
			}

			_columnsToRestore.Clear();
		}

		private void ProcessLayout<T>(
				ICollection<T> sourceCellDefinitions,
				Action<T> addCellDefinitionToBase,
				Func<GridLength, T> createEmptyCellDefinition,
				Action<UIElement, int> setCellIndex,
				IEnumerable<T> baseCellDefinitions,
				Func<GridSplitter> createSplitter,
				bool childrenChanged)
		{
			// When the user supplied definitions, they drive the cells; otherwise one star cell is
			// made per child.
			if (sourceCellDefinitions.Any())
			{
				sourceCellDefinitions.ForEach((it, i) =>
				{
					var columnDefinition = it as ColumnDefinition;
					var rowDefinition = it as RowDefinition;
                    // Star weights below 100 are rescaled in place and the index is added. For
                    // example, 1* and 2* at indices 0 and 1 become 10000000* and 20000001*, so
                    // their ratio is nearly unchanged. Because the caller's definitions are
                    // mutated, later passes see values of at least 100 and do not scale them
                    // again.
                    if (rowDefinition != null && rowDefinition.Height.IsStar && rowDefinition.Height.Value < 100 )
                    {
						rowDefinition.Height = new GridLength(rowDefinition.Height.Value * 10000000 + i, GridUnitType.Star);
					}
					else if (columnDefinition != null && columnDefinition.Width.IsStar)
					{
						if (columnDefinition.Width.Value < 100)
						{
							columnDefinition.Width = new GridLength(columnDefinition.Width.Value * 10000000 + i, GridUnitType.Star);
						}
					}
					addCellDefinitionToBase(it);
					// An Auto cell goes between each pair of content cells but not after the last
					// one, so n definitions yield 2n - 1 base cells.
					if (i + 1 < sourceCellDefinitions.Count)
						addCellDefinitionToBase(createEmptyCellDefinition(GridLength.Auto));
				});
			}
            else
			{
                Children.ForEach((it, i) =>
                {
					// Each generated cell weighs 10000000 + i stars, so the cells split the space
					// almost equally.
					addCellDefinitionToBase(createEmptyCellDefinition(new GridLength(10000000 + i, GridUnitType.Star)));
					if (i + 1 < _children.Count)
						addCellDefinitionToBase(createEmptyCellDefinition(GridLength.Auto));
				});
			}
			Children.ForEach((it, i) =>
			{
				// Child i always goes to cell i * 2, whatever the number of definitions.
				setCellIndex(it, i * 2);
				if (childrenChanged)
				{
					RemoveLogicalChild(it);
					RemoveVisualChild(it);
					base.Children.Add(it);
				}
			});
			baseCellDefinitions.ForEach((it, i) =>
			{
				// Only the odd, Auto cells receive a splitter. With three children, base cells 1
				// and 3 each get one.
				if (i % 2 == 0) return;
				var splitter = createSplitter();
				setCellIndex(splitter, i);
				base.Children.Add(splitter);
			});
		}
	}
}
