/*
 * Lays out the children of a Grid in a set number of columns, fills each row from left to right
 * and shades every other row. Changing Columns rebuilds the column definitions, with a narrow
 * separator column between each pair of content columns. Each measure pass rebuilds the rows and
 * places each child by its ItemsControl AlternationIndex, so placement depends on the items
 * control setting that index on every child.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Evvovik.Presentation.Reporting
{
    /// <summary>
    /// A grid for arranging the reportable findings
    /// </summary>
    public class FindingGrid : Grid
    {
        /// <summary>
        /// Light grey used for the odd rows; the even rows get white.
        /// </summary>
        private readonly Brush _alternatingLineColor = new SolidColorBrush(Color.FromRgb(238, 238, 238));

        /// <summary>
        /// Number of findings in a row
        /// </summary>
        public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register(
            "Columns", typeof(int), typeof(FindingGrid), new PropertyMetadata(1, ColumnsChanged));

        public int Columns
        {
            get { return (int)GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }

        /// <summary>
        /// With Columns = 3 the star widths are 8,1,8,1,8, so the content columns sit at indexes 0,
        /// 2 and 4, and each separator is 1/8 as wide as a content column. A value of zero or less
        /// leaves no column definitions. The callback does not run for the default of 1, where the
        /// grid's single implicit column serves.
        /// </summary>
        private static void ColumnsChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs columnsChangedEventArgs)
        {
            var currentGrid = dependencyObject as FindingGrid;
            if (currentGrid == null)
            {
                return;
            }

            currentGrid.ColumnDefinitions.Clear();

            // A separator goes before every column except the first, so n columns need 2n-1
            // definitions.
            bool firstEntry = true;
            for (int i = 0; i < (int)columnsChangedEventArgs.NewValue; i++)
            {
                if (firstEntry)
                {
                    firstEntry = false;
                }
                else
                {
                    // Add narrower separator column
                    currentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                }

                // Add actual column
                currentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) });
            }
        }

        /// <summary>
        /// Interne Positionierung in der <see cref="FindingGrid"/>
        /// </summary>
        public static readonly DependencyProperty IndexProperty = DependencyProperty.RegisterAttached(
            "Index", typeof(int), typeof(FindingGrid), new PropertyMetadata(default(int)));

        public int Index
        {
            get { return (int)GetValue(IndexProperty); }
            set { SetValue(IndexProperty, value); }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            var children = Children.OfType<DependencyObject>().ToList();
            RowDefinitions.Clear();

            // The row count is children.Count / Columns + 1: 5 children in 3 columns give 2 rows,
            // and 6 give 3. A Columns value of 0 throws DivideByZeroException here.
            for (int i = 0; i <= children.Count / Columns; i++)
            {
                RowDefinitions.Add(new RowDefinition());
            }

            foreach (var child in children)
            {
                // Position comes from AlternationIndex, not from the order in Children. With
                // Columns = 3, index 4 goes to row 1 and column definition 2 (4 % 3 * 2), which
                // skips the separator at 1.
                var entryIndex = (int)child.GetValue(ItemsControl.AlternationIndexProperty);
                int row = entryIndex / Columns;

                child.SetValue(Grid.RowProperty, row);
                child.SetValue(Grid.ColumnProperty, entryIndex % Columns * 2);
                // Row parity picks the background, so every cell in a row shares one shade.
                child.SetValue(Control.BackgroundProperty, row % 2 == 0 ? Brushes.White : _alternatingLineColor);
            }
            
            // Rows and cell positions are set before the base Grid measures, so that pass already
            // uses them.
            return base.MeasureOverride(constraint);
        }
    }
}
