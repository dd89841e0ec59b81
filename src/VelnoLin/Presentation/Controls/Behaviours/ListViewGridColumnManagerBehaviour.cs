/*
 * Extends a WPF ListView whose view is a GridView with per-column width, order and visibility
 * rules, all kept in attached properties on each GridViewColumn. Weak property hooks watch the
 * list view's View and ActualWidth, and each column's Width, Index, Visible and CurrentWidth, and
 * route those changes into width passes and re-sorting by Index. A column's width comes, in order
 * of precedence, from its CurrentWidth, a captured DesiredWidth, a fixed DefaultWidth number, or a
 * share of the leftover space by its star value. Hidden columns are moved out of the grid view
 * into a side collection and put back when shown. A counter keyed by operation id stops the
 * behaviour's own edits from re-triggering its handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Contracts.ContextMenu;

namespace VelnoLin.Presentation.Controls.Behaviours
{
	/// <summary>
	/// Gives a ListView additional column management capabilities including default width values and personalized reset to default width options
	/// </summary>
	public class ListViewGridColumnManagerBehaviour : Behavior<ListView>
	{
		public static readonly DependencyProperty ResetToDefaultColumnWidthContextMenuProperty = DependencyProperty.RegisterAttached
		(
			"ResetToDefaultColumnWidthContextMenu",
			typeof(ContextMenu),
			typeof(ListViewGridColumnManagerBehaviour),
			new PropertyMetadata(null)
		);

		public static readonly DependencyProperty IdProperty = DependencyProperty.RegisterAttached
		(
			"Id",
			typeof(string),
			typeof(ListViewGridColumnManagerBehaviour),
			new FrameworkPropertyMetadata()
		);

		/// <summary>
		/// Wanted position of a column, where -1 means unset. It binds two-way by default, so
		/// positions written after a header drag flow back to a bound source.
		/// </summary>
		public static readonly DependencyProperty IndexProperty = DependencyProperty.RegisterAttached
		(
			"Index",
			typeof(int),
			typeof(ListViewGridColumnManagerBehaviour),
			new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
		);

		public static readonly DependencyProperty VisibleProperty = DependencyProperty.RegisterAttached
		(
			"Visible",
			typeof(bool),
			typeof(ListViewGridColumnManagerBehaviour),
			new FrameworkPropertyMetadata(true)
		);

		/// <summary>
		/// Either a plain number such as "120" or a star value such as "2*"; null makes the column
		/// use its DesiredWidth.
		/// </summary>
		public static readonly DependencyProperty DefaultWidthProperty = DependencyProperty.RegisterAttached
		(
			"DefaultWidth",
			typeof(string),
			typeof(ListViewGridColumnManagerBehaviour),
			new FrameworkPropertyMetadata(null)
		);

		/// <summary>
		/// Width chosen by resizing. While set, it overrides DefaultWidth and DesiredWidth; null
		/// means no choice has been made. It binds two-way by default so the choice reaches bound
		/// sources.
		/// </summary>
		public static readonly DependencyProperty CurrentWidthProperty = DependencyProperty.RegisterAttached
		(
			"CurrentWidth",
			typeof(double?),
			typeof(ListViewGridColumnManagerBehaviour),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
		);

		public static readonly DependencyProperty MinWidthProperty = DependencyProperty.RegisterAttached
		(
			"MinWidth",
			typeof(double),
			typeof(ListViewGridColumnManagerBehaviour),
			new FrameworkPropertyMetadata(0.0)
		);

		public static readonly DependencyProperty MaxWidthProperty = DependencyProperty.RegisterAttached
		(
			"MaxWidth",
			typeof(double),
			typeof(ListViewGridColumnManagerBehaviour),
			new FrameworkPropertyMetadata(double.PositiveInfinity)
		);

		/// <summary>
		/// When false, a user resize is undone back to the clamped DesiredWidth, unless a
		/// CurrentWidth is set.
		/// </summary>
		public static readonly DependencyProperty CanResizeProperty = DependencyProperty.RegisterAttached
		(
			"CanResize",
			typeof(bool),
			typeof(ListViewGridColumnManagerBehaviour),
			new FrameworkPropertyMetadata(true)
		);

		/// <summary>
		/// Stays NaN until the first measured ActualWidth is captured for a column that has no
		/// DefaultWidth.
		/// </summary>
		public static readonly DependencyProperty DesiredWidthProperty = DependencyProperty.RegisterAttached
		(
			"DesiredWidth",
			typeof(double),
			typeof(ListViewGridColumnManagerBehaviour),
			new FrameworkPropertyMetadata(double.NaN)
		);

		/// <summary>
		/// Star values such as "1.5*" are parsed with this fixed culture, so the decimal point is
		/// read the same way under every UI culture.
		/// </summary>
		private static readonly IFormatProvider NUMBER_FORMAT_PROVIDER = new System.Globalization.CultureInfo("en-US");

		/// <summary>
		/// Weak value-changed hooks on the current grid view's columns, kept so that
		/// UninstallColumnHooks can dispose them together.
		/// </summary>
		private readonly List<WeakDependencyPropertyDescriptor> _columnHooks = new List<WeakDependencyPropertyDescriptor>();
		/// <summary>
		/// Hooks on the list view's View and ActualWidth, disposed in OnDetaching.
		/// </summary>
		private readonly List<WeakDependencyPropertyDescriptor> _listViewHooks = new List<WeakDependencyPropertyDescriptor>();
		/// <summary>
		/// Nesting count per operation id, used by TryEnter, Enter and Exit; an id is present only
		/// while at least one guarded section for it is running.
		/// </summary>
		private readonly Dictionary<string, int> _invokedActions = new Dictionary<string, int>();
		/// <summary>
		/// Columns whose Visible is false, taken out of the grid view. They keep their hooks and go
		/// back in when shown again or when the grid view is replaced.
		/// </summary>
		private readonly GridViewColumnCollection _detachedColumns = new GridViewColumnCollection();

		private GridView _associatedGridView;

		protected virtual GridView AssociatedGridView
		{ 
			get => _associatedGridView; 
			set => _associatedGridView = value; 
		}

		/// <summary>
		/// Space for columns is the list view's actual width less a fixed 29; the property is
		/// virtual so subclasses can supply their own figure.
		/// </summary>
		protected virtual double TotalAvailableSpace => AssociatedObject.ActualWidth - 29;

		protected override void OnAttached()
		{
			base.OnAttached();

			// View must be a GridView or null here, because any other view type makes this cast
			// throw; the same holds for every later View change.
			AssociatedGridView = (GridView)AssociatedObject.View;

			if (AssociatedObject.View != null)
			{
				// Deregisters and re-registers the same grid view, which hooks its columns,
				// detaches hidden ones and sorts the rest by Index.
				OnListViewGridViewChanged(this, EventArgs.Empty);
			}

			_listViewHooks.Add(new WeakDependencyPropertyDescriptor(AssociatedObject, ListView.ViewProperty).AddValueChanged(OnListViewGridViewChanged));
			_listViewHooks.Add(new WeakDependencyPropertyDescriptor(AssociatedObject, FrameworkElement.ActualWidthProperty).AddValueChanged(OnListViewActualWidthChanged));

			// The reset menu is published on the list view through the attached property. Its
			// single item calls HandleResetToDefaultColumnWidth, which clears CurrentWidth and
			// recomputes.
			var resetToDefaultColumnWidthContextMenu = new ContextMenu();

			var resetColumnWidthMenuItem = new ContextMenuItem("ResetColumnWidth", HandleResetToDefaultColumnWidth)
			{
				Text = VelnoLin.Presentation.Controls.Properties.Resources.ContextMenu_ResetColumnWidth,
				IconBrushResourceKey = "UIControls_IconRenew"
			};

			resetToDefaultColumnWidthContextMenu.ItemsSource = new List<ContextMenuItem> { resetColumnWidthMenuItem };

			SetResetToDefaultColumnWidthContextMenu(AssociatedObject, resetToDefaultColumnWidthContextMenu);

			// Loading, becoming visible and width changes each trigger a full width pass, since
			// widths left without a CurrentWidth are set to auto while the list is hidden.
			AssociatedObject.Loaded += OnListViewLoaded;
			AssociatedObject.IsVisibleChanged += OnListViewIsVisibleChanged;
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();

			_listViewHooks.ForEach(hook => hook.Dispose());
			_listViewHooks.Clear();

			AssociatedObject.Loaded -= OnListViewLoaded;
			AssociatedObject.IsVisibleChanged -= OnListViewIsVisibleChanged;

			if (AssociatedGridView != null)
			{
				UninstallGridViewHooks(AssociatedGridView);
			}
		}

		/// <summary>
		/// Hooks are installed before hidden columns are removed, so detached columns keep their
		/// Visible hook and can come back. Sorting then orders the remaining columns by Index.
		/// </summary>
		protected virtual void RegisterGridView(GridView gridView)
		{
			InstallGridViewHooks(AssociatedGridView);
			DetachInvisibleColumns(AssociatedGridView);
			SortColumnsByIndex(AssociatedGridView);
		}

		protected virtual void DeRegisterGridView(GridView gridView)
		{
			UninstallGridViewHooks(gridView);

			// Hidden columns are appended to the old grid view so it leaves with every column it
			// had, and the side collection is emptied for the next grid view.
			foreach (var detachedColumn in _detachedColumns)
			{
				gridView.Columns.Add(detachedColumn);
			}

			_detachedColumns.Clear();
		}

		/// <summary>
		/// Runs on each change of ListView.View. The old grid view is restored and unhooked before
		/// the new one is hooked, so column hooks belong to one grid view at a time.
		/// </summary>
		protected virtual void OnListViewGridViewChanged(object sender, EventArgs eventArgs)
		{
			if (AssociatedGridView != null)
			{
				DeRegisterGridView(AssociatedGridView);
			}

			AssociatedGridView = (GridView)AssociatedObject.View;

			if (AssociatedGridView != null)
			{
				RegisterGridView(AssociatedGridView);
			}
		}

		protected virtual void OnListViewActualWidthChanged(object sender, EventArgs eventArgs) => ValidateAllColumnWidth(null);

		protected virtual void OnListViewIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs eventArgs)
		{
			// Only the change to visible triggers a pass; hiding recalculates nothing.
			if ((bool)eventArgs.NewValue)
			{
				ValidateAllColumnWidth(null);
			}
		}

		protected virtual void OnListViewLoaded(object sender, RoutedEventArgs eventArgs) => ValidateAllColumnWidth(null);

		protected virtual void HandleResetToDefaultColumnWidth(object obj) => ResetColumnsToDefaultWidth();

		protected virtual void InstallGridViewHooks(GridView gridView)
		{
			foreach (var column in gridView.Columns)
			{
				InstallColumnHooks(column);
			}

			gridView.Columns.CollectionChanged += OnGridViewColumnCollectionChanged;
		}

		protected virtual void UninstallGridViewHooks(GridView gridView)
		{
			gridView.Columns.CollectionChanged -= OnGridViewColumnCollectionChanged;
			UninstallColumnHooks();
		}

		/// <summary>
		/// Handles reorders of the live column collection, such as a header drag, by rewriting each
		/// column's Index to its new position. TryEnter makes this a no-op while SortColumnsByIndex
		/// or another column edit holds ID_MODIFY_COLUMNS, so programmatic moves do not overwrite
		/// the Index values they are applying.
		/// </summary>
		protected virtual void OnGridViewColumnCollectionChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
		{
			if (TryEnter("ID_MODIFY_COLUMNS"))
			{
				try
				{
					var columns = (GridViewColumnCollection)sender;

					if (eventArgs.Action == NotifyCollectionChangedAction.Move)
					{
						foreach (var column in columns)
						{
							// Each SetIndex raises OnColumnIndexChanged, which returns at once
							// because this handler still holds ID_MODIFY_COLUMNS.
							SetIndex(column, columns.IndexOf(column));
						}
					}
				}
				finally
				{
					Exit("ID_MODIFY_COLUMNS");
				}
			}
		}

		/// <summary>
		/// Each column gets four hooks. All of them go into one list and are disposed together.
		/// </summary>
		protected virtual void InstallColumnHooks(GridViewColumn column)
		{
			_columnHooks.Add(new WeakDependencyPropertyDescriptor(column, GridViewColumn.WidthProperty).AddValueChanged(OnColumnWidthChanged));
			_columnHooks.Add(new WeakDependencyPropertyDescriptor(column, IndexProperty).AddValueChanged(OnColumnIndexChanged));
			_columnHooks.Add(new WeakDependencyPropertyDescriptor(column, VisibleProperty).AddValueChanged(OnColumnVisibleChanged));
			_columnHooks.Add(new WeakDependencyPropertyDescriptor(column, CurrentWidthProperty).AddValueChanged(OnColumnCurrentWidthChanged));
		}

		protected virtual void UninstallColumnHooks()
		{
			_columnHooks.ForEach(hook => hook.Dispose());
			_columnHooks.Clear();
		}

		/// <summary>
		/// Reacts to a Width change made outside the behaviour. While any width pass holds
		/// ID_MODIFY_COLUMN_WIDTH, the change is ignored, because the pass made it.
		/// </summary>
		protected virtual void OnColumnWidthChanged(object sender, EventArgs eventArgs)
		{
			if (TryEnter("ID_MODIFY_COLUMN_WIDTH"))
			{
				try
				{
					var column = (GridViewColumn)sender;
					var currentWidth = GetCurrentWidth(column);

					// A resizable column is clamped to MinWidth and MaxWidth, and the result
					// becomes its CurrentWidth, which from then on overrides every default.
					if (GetCanResize(column))
					{
						column.Width = LimitColumnWidth(column, column.Width);

						// Only whole pixels are compared. With a CurrentWidth of 120.4 and a new
						// Width of 120.9, both truncate to 120, so nothing is stored and no pass
						// runs.
						if (currentWidth.HasValue && (int)currentWidth.Value == (int)column.Width)
						{
							return;
						}

						SetCurrentWidth(column, column.Width);
					}
					else if (!GetCurrentWidth(column).HasValue)
					{
						// A non-resizable column with no CurrentWidth is pushed back to its
						// clamped DesiredWidth. If that is NaN, the clamp keeps NaN and the column
						// auto-sizes.
						column.Width = LimitColumnWidth(column, GetDesiredWidth(column));
					}

					// Revalidates this column and the ones to its right; columns to its left keep
					// their widths.
					ValidateAllColumnWidth(column);
				}
				finally
				{
					Exit("ID_MODIFY_COLUMN_WIDTH");
				}
			}
		}

		/// <summary>
		/// Reacts to an Index set from outside, for example through its two-way binding, by
		/// reordering all columns.
		/// </summary>
		protected virtual void OnColumnIndexChanged(object sender, EventArgs eventArgs)
		{
			if (!TryEnter("ID_MODIFY_COLUMNS"))
			{
				return;
			}

			try
			{
				var column = (GridViewColumn)sender;
				var newIndex = GetIndex(column);
				var index = AssociatedGridView.Columns.IndexOf(column);

				// Skipped when Index is unset (negative), already matches the position, or the
				// column is not in the grid view, as while it is hidden.
				if (newIndex < 0 || newIndex == index || index == -1)
					return;

				SortColumnsByIndex(AssociatedGridView);
			}
			finally
			{
				Exit("ID_MODIFY_COLUMNS");
			}
		}

		/// <summary>
		/// Uses Enter rather than TryEnter, so a visibility change is applied even during another
		/// column edit, while the held id stops the resulting collection events from rewriting
		/// indices.
		/// </summary>
		protected virtual void OnColumnVisibleChanged(object sender, EventArgs eventArgs)
		{
			Enter("ID_MODIFY_COLUMNS");

			try
			{
				var column = (GridViewColumn)sender;
				var columns = AssociatedGridView.Columns;

				if (GetVisible(column))
				{
					_detachedColumns.Remove(column);
					// The column is appended at the end; the sort then moves it to the place its
					// Index names.
					columns.Add(column);
					SortColumnsByIndex(AssociatedGridView);
				}
				else
				{
					// A column with an Index of zero or below first has its current position
					// recorded, so SortColumnsByIndex can put it back there when it is shown.
					if (GetIndex(column) <= 0)
					{
						SetIndex(column, columns.IndexOf(column));
					}

					columns.Remove(column);
					_detachedColumns.Add(column);
				}
			}
			finally
			{
				Exit("ID_MODIFY_COLUMNS");
			}

			// Called after the guard is released, because showing or hiding a column changes the
			// space left for star-sized columns.
			ValidateAllColumnWidth(null);
		}

		protected virtual void OnColumnCurrentWidthChanged(object sender, EventArgs eventArgs)
		{
			if (TryEnter("ID_MODIFY_COLUMN_WIDTH"))
			{
				try
				{
					ValidateAllColumnWidth(sender as GridViewColumn);
				}
				finally
				{
					Exit("ID_MODIFY_COLUMN_WIDTH");
				}
			}
		}

		/// <summary>
		/// Clearing CurrentWidth on every column in the grid view makes each one fall back to its
		/// DesiredWidth, fixed width or star share in the following pass; hidden columns keep
		/// theirs.
		/// </summary>
		protected virtual void ResetColumnsToDefaultWidth()
		{
			Enter("ID_MODIFY_COLUMN_WIDTH");

			try
			{
				foreach (GridViewColumn column in AssociatedGridView.Columns)
				{
					SetCurrentWidth(column, null);
				}

				ValidateAllColumnWidth(null);
			}
			finally
			{
				Exit("ID_MODIFY_COLUMN_WIDTH");
			}
		}

		/// <summary>
		/// Recomputes widths for all columns, or for resizedColumn and every column after it, and
		/// does nothing without a grid view. It holds ID_MODIFY_COLUMN_WIDTH so the Width changes
		/// it makes are not taken as user resizes.
		/// </summary>
		[SuppressMessage("Code Quality", "IDE0079:Remove unnecessary suppression", Justification = "<Pending>")]
		[SuppressMessage("ReSharper", "PossibleMultipleEnumeration")]
		protected virtual void ValidateAllColumnWidth(GridViewColumn resizedColumn)
		{
			if (AssociatedGridView == null)
			{
				return;
			}

			Enter("ID_MODIFY_COLUMN_WIDTH");
			
			try
			{
				var gridColumns = AssociatedGridView.Columns.ToList();

				if (resizedColumn != null)
				{
					// If resizedColumn is not in the grid view, IndexOf gives -1 and Skip(-1)
					// keeps every column.
					var resizedColumnIndex = gridColumns.IndexOf(resizedColumn);
					gridColumns = gridColumns.Skip(resizedColumnIndex).ToList();
				}

				// The first ScrollViewer in the list view's visual tree tells whether the vertical
				// scroll bar is shown; when none is found, no scroll bar allowance is made.
				var scrollViewer = VisualTreeTools.FindChild<ScrollViewer>(AssociatedObject);

				foreach (var column in gridColumns)
				{
					ValidateColumnWidth(column, scrollViewer);
				}
			}
			finally
			{
				Exit("ID_MODIFY_COLUMN_WIDTH");
			}
		}

		private double GetAvailableSpace(ScrollViewer scrollViewer)
		{
			if (scrollViewer == null)
			{
				return TotalAvailableSpace;
			}

			// With an actual width of 729, the space is 700, or 686 while the vertical scroll bar
			// is visible.
			return scrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible
				? TotalAvailableSpace - 14
				: TotalAvailableSpace;
		}

		/// <summary>
		/// Sets one column's Width by precedence: a stored CurrentWidth wins; while the list view
		/// is hidden the width becomes NaN (auto); with no DefaultWidth, DesiredWidth is used; a
		/// plain number is a fixed width; otherwise the column takes its star share of the space
		/// the other columns leave. Every result except CurrentWidth and the hidden case is clamped
		/// by LimitColumnWidth.
		/// </summary>
		[SuppressMessage("ReSharper", "AssignNullToNotNullAttribute")]
		protected virtual void ValidateColumnWidth(GridViewColumn column, ScrollViewer scrollViewer)
		{
			Enter("ID_MODIFY_COLUMN_WIDTH");

			try
			{
				var currentWidth = GetCurrentWidth(column);
				var defaultWidth = GetDefaultWidth(column);
				double width;

				if (currentWidth.HasValue)
				{
					column.Width = currentWidth.Value;
					return;
				}

				if (!AssociatedObject.IsVisible)
				{
					column.Width = double.NaN;
					return;
				}

				if (defaultWidth == null)
				{
					width = GetDesiredWidth(column);

					// The first measured width is stored as DesiredWidth, so later passes keep it
					// rather than following auto-sizing. If ActualWidth is still 0, the width
					// stays NaN, which LimitColumnWidth passes through, so the column auto-sizes.
					if (double.IsNaN(width) && column.ActualWidth > 0)
					{
						width = column.ActualWidth;
						SetDesiredWidth(column, width);
					}

					column.Width = LimitColumnWidth(column, width);
					return;
				}

				// A plain number such as "120" is clamped and used as it is.
				if (!GetDefaultWidthMultiplier(defaultWidth).HasValue && double.TryParse(defaultWidth, out var fixedWidth))
				{
					column.Width = LimitColumnWidth(column, fixedWidth);
					return;
				}

				// Get available space necessary to calculate default column size.
				var availableSpace = GetAvailableSpace(scrollViewer) - CalculateAllocatedSpace(AssociatedGridView);

				// Get the sum of all relative default widths
				var widthSum = AssociatedGridView.Columns
					.Where(col => !GetCurrentWidth(col).HasValue)
					.Select(GetDefaultWidth)
					.Select(GetDefaultWidthMultiplier)
					.Sum(multiplier => multiplier.GetValueOrDefault() * 100);

				var defaultWidthFactor = GetDefaultWidthMultiplier(defaultWidth);
				var defaultWidthUnit = defaultWidthFactor.GetValueOrDefault() * 100;

				// Example: 700 available and columns "2*", "1*" and "100", none with a
				// CurrentWidth. Allocated space is 100, since star columns count 0, which leaves
				// 600. widthSum is 200 + 100 + 0 = 300, so "2*" gets floor(600 * 200 / 300) = 400
				// and "1*" gets 200. A default that is neither a number nor a star value has a
				// unit of 0 and ends at MinWidth, or at NaN when widthSum is 0 too.
				width = Math.Floor(availableSpace * (defaultWidthUnit / widthSum));

				column.Width = LimitColumnWidth(column, width);
			}
			finally
			{
				Exit("ID_MODIFY_COLUMN_WIDTH");
			}
		}

		/// <summary>
		/// Clamps to the range from MinWidth to MaxWidth. If MinWidth exceeds MaxWidth, MinWidth
		/// wins, and a NaN width stays NaN because Math.Min and Math.Max return NaN.
		/// </summary>
		private static double LimitColumnWidth(object column, double width)
		{
			var minWidth = GetMinWidth((DependencyObject)column);
			var maxWidth = GetMaxWidth((DependencyObject)column);

			return Math.Max(minWidth, Math.Min(maxWidth, width));
		}

		/// <summary>
		/// Sums the width already taken by columns outside the star share: the CurrentWidth if set,
		/// the clamped ActualWidth for columns without a DefaultWidth, and the clamped number for
		/// fixed defaults. Star columns, and defaults that parse as neither, add 0, because width
		/// keeps its 0 and a failed TryParse also writes 0.
		/// </summary>
		private static double CalculateAllocatedSpace(object gridView)
		{
			double allocatedSpace = 0;

			foreach (var column in ((GridView)gridView).Columns)
			{
				double width = 0;

				var defaultWidth = GetDefaultWidth(column);
				var currentWidth = GetCurrentWidth(column);

				if (currentWidth.HasValue)
				{
					allocatedSpace += currentWidth.Value;
					continue;
				}

				if (defaultWidth == null)
				{
					width = LimitColumnWidth(column, column.ActualWidth);
				}
				else if (!GetDefaultWidthMultiplier(defaultWidth).HasValue && double.TryParse(defaultWidth, out width))
				{
					width = LimitColumnWidth(column, width);
				}

				// A fixed default of "NaN" parses to NaN; the column's ActualWidth is counted
				// instead.
				if (double.IsNaN(width))
				{
					width = column.ActualWidth;
				}

				allocatedSpace += width;
			}

			return allocatedSpace;
		}

		/// <summary>
		/// Returns the star factor of a DefaultWidth: "*" and "1*" give 1 and "2.5*" gives 2.5. A
		/// value without a trailing star, or whose prefix does not parse, gives null. "*" is
		/// handled up front because its empty prefix would not parse.
		/// </summary>
		private static double? GetDefaultWidthMultiplier(object defaultWidth)
		{
			if (defaultWidth == null)
			{
				return null;
			}

			if ((string)defaultWidth == @"*" || (string)defaultWidth == @"1*")
				return 1;

			if (((string)defaultWidth).EndsWith(@"*") && double.TryParse(((string)defaultWidth).Substring(0, ((string)defaultWidth).Length - 1), NumberStyles.Any, NUMBER_FORMAT_PROVIDER, out var multiplier))
			{
				return multiplier;
			}

			return null;
		}

		/// <summary>
		/// Claims id only if no section holds it and returns false otherwise, so handlers using it
		/// skip changes caused by the behaviour's own edits. Each true result must be matched by
		/// exactly one Exit.
		/// </summary>
		protected bool TryEnter(string id)
		{
			bool lockTaken = false;

			try
			{
				Monitor.Enter(_invokedActions, ref lockTaken);

				if (_invokedActions.ContainsKey(id))
				{
					return false;
				}

				_invokedActions.Add(id, 1);

				return true;
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(_invokedActions);
			}
		}

		/// <summary>
		/// Claims id unconditionally and counts nesting, so guarded helpers can call each other.
		/// For example, ValidateAllColumnWidth enters ID_MODIFY_COLUMN_WIDTH, and each
		/// ValidateColumnWidth call raises the count to 2.
		/// </summary>
		protected void Enter(string id)
		{
			bool lockTaken = false;

			try
			{
				Monitor.Enter(_invokedActions, ref lockTaken);

				if (_invokedActions.ContainsKey(id))
				{
					_invokedActions[id]++;
				}
				else
				{
					_invokedActions.Add(id, 1);
				}
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(_invokedActions);
			}
		}

		/// <summary>
		/// Decrements the count and removes the id at zero, which lets TryEnter succeed again.
		/// Calling it for an id that is not held throws KeyNotFoundException from the dictionary
		/// indexer.
		/// </summary>
		protected void Exit(string id)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(_invokedActions, ref lockTaken);

				_invokedActions[id]--;

				if (_invokedActions[id] == 0)
				{
					_invokedActions.Remove(id);
				}
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(_invokedActions);
			}
		}

		/// <summary>
		/// Orders columns by Index. OrderBy is stable, so columns with an equal Index, such as the
		/// default -1, keep their relative order and come before indexed ones: Index values 2, -1,
		/// 0 end up as -1, 0, 2.
		/// </summary>
		protected void SortColumnsByIndex(GridView gridView)
		{
			Enter("ID_MODIFY_COLUMNS");

			try
			{
				var columns = gridView.Columns;
				var orderedColumns = columns.OrderBy(GetIndex).ToArray();

				for (var i = 0; i < orderedColumns.Length; i++)
				{
					// Positions before i are already final, so each move only shifts columns at i
					// or later. The Move events are ignored by OnGridViewColumnCollectionChanged
					// because ID_MODIFY_COLUMNS is held.
					columns.Move(columns.IndexOf(orderedColumns[i]), i);
				}
			}
			finally
			{
				Exit("ID_MODIFY_COLUMNS");
			}
		}

		protected void DetachInvisibleColumns(GridView gridView)
		{
			Enter("ID_MODIFY_COLUMNS");

			try
			{
				var columns = gridView.Columns;

				// ToArray snapshots the hidden columns, because removing from the collection while
				// enumerating it would throw.
				foreach (var column in columns.Where(col => !GetVisible(col)).ToArray())
				{
					columns.Remove(column);
					_detachedColumns.Add(column);
				}
			}
			finally
			{
				Exit("ID_MODIFY_COLUMNS");
			}
		}

		public static ContextMenu GetResetToDefaultColumnWidthContextMenu(DependencyObject obj) => (ContextMenu)obj.GetValue(ResetToDefaultColumnWidthContextMenuProperty);

		public static void SetResetToDefaultColumnWidthContextMenu(DependencyObject obj, ContextMenu value) => obj.SetValue(ResetToDefaultColumnWidthContextMenuProperty, value);

		public static string GetId(DependencyObject obj) => (string)obj.GetValue(IdProperty);

		public static void SetId(DependencyObject obj, string id) => obj.SetValue(IdProperty, id);

		/// <summary>
		/// Returns -1 until set; OnColumnIndexChanged treats any value below zero as unset.
		/// </summary>
		public static int GetIndex(DependencyObject obj) => (int)obj.GetValue(IndexProperty);

		public static void SetIndex(DependencyObject obj, int index) => obj.SetValue(IndexProperty, index);

		public static bool GetVisible(DependencyObject obj) => (bool)obj.GetValue(VisibleProperty);

		public static void SetVisible(DependencyObject obj, bool visible) => obj.SetValue(VisibleProperty, visible);

		public static string GetDefaultWidth(DependencyObject obj) => (string)obj.GetValue(DefaultWidthProperty);

		public static void SetDefaultWidth(DependencyObject obj, string width) => obj.SetValue(DefaultWidthProperty, width);

		public static double? GetCurrentWidth(DependencyObject obj) => (double?)obj.GetValue(CurrentWidthProperty);

		public static void SetCurrentWidth(DependencyObject obj, double? width) => obj.SetValue(CurrentWidthProperty, width);

		public static double GetMinWidth(DependencyObject obj) => (double)obj.GetValue(MinWidthProperty);

		public static void SetMinWidth(DependencyObject obj, double width) => obj.SetValue(MinWidthProperty, width);

		public static double GetMaxWidth(DependencyObject obj) => (double)obj.GetValue(MaxWidthProperty);

		public static void SetMaxWidth(DependencyObject obj, double width) => obj.SetValue(MaxWidthProperty, width);

		public static bool GetCanResize(DependencyObject obj) => (bool)obj.GetValue(CanResizeProperty);

		public static void SetCanResize(DependencyObject obj, bool canResize) => obj.SetValue(CanResizeProperty, canResize);

		public static double GetDesiredWidth(DependencyObject obj) => (double)obj.GetValue(DesiredWidthProperty);

		public static void SetDesiredWidth(DependencyObject obj, double width) => obj.SetValue(DesiredWidthProperty, width);
	}
}
