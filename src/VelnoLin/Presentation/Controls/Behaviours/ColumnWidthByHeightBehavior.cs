/*
 * Sizes one column of a ResizableGrid from the grid's height and gives every other column an equal
 * star share of the remaining width. OnAttached subscribes to the grid's Loaded event.
 * OnGridLoaded waits until the grid has a positive ActualWidth, then unsubscribes, so the layout
 * is computed at most once. It turns the height-derived pixel width into a fraction of the grid
 * width and writes all column widths as star values.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace VelnoLin.Presentation.Controls.Behaviours
{
    public class ColumnWidthByHeightBehavior : Behavior<ResizableGrid>
    {
        #region Dependency properties

        /// <summary>
        /// Height divided by this factor gives the target pixel width of the chosen column; the
        /// default 1.0 makes that column as wide as the grid is tall. A factor of 0 with a positive
        /// height gives infinity, which the clamp in OnGridLoaded turns into the full grid width,
        /// leaving 0 for the other columns.
        /// </summary>
        public static readonly DependencyProperty WidthDivisionFactorProperty =
            DependencyProperty.Register(
                name: "WidthDivisionFactor",
                propertyType: typeof(double),
                ownerType: typeof(ColumnWidthByHeightBehavior), // Specify the containing type
                typeMetadata: new UIPropertyMetadata(defaultValue: 1.0)
                );

        /// <summary>
        /// Zero-based index of the column sized from height; every other column shares what is
        /// left.
        /// </summary>
        public static readonly DependencyProperty ColumnIndexProperty =
            DependencyProperty.Register(
                name: "ColumnIndex",
                propertyType: typeof(int),
                ownerType: typeof(ColumnWidthByHeightBehavior), // Specify the containing type
                typeMetadata: new UIPropertyMetadata(defaultValue: 0));

        #endregion

        public double WidthDivisionFactor
        {
            get { return (double) this.GetValue(WidthDivisionFactorProperty); }
            set { SetValue(WidthDivisionFactorProperty, value); }
        }

        public int ColumnIndex
        {
            get { return (int)this.GetValue(ColumnIndexProperty); }
            set { SetValue(ColumnIndexProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.Loaded += this.OnGridLoaded;
        }

        private void OnGridLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (this.AssociatedObject == null)
            {
                return;
            }

            // Without a measured width no fraction can be computed; wait for a later load.
            if (!(this.AssociatedObject.ActualWidth > 0))
            {
                return;
            }

            // The handler is detached before the column checks, so if those checks fail, no later
            // Loaded event retries the layout.
            this.AssociatedObject.Loaded -= this.OnGridLoaded;

            // Nothing is resized when the index is past the last column or when there are fewer
            // than two columns.
            if (this.ColumnIndex > this.AssociatedObject.ColumnDefinitions.Count - 1 || this.AssociatedObject.ColumnDefinitions.Count < 2)
            {
                return;
            }

            // The target pixel width is raised to at least MinWidth and capped at ActualWidth,
            // then divided by ActualWidth. Example: height 300, factor 2, MinWidth 0 and width 600
            // give 150 / 600 = 0.25. With three columns, each of the other two gets (1 - 0.25) / 2
            // = 0.375.
            double containerDivisor = Math.Min(Math.Max(this.AssociatedObject.ActualHeight / this.WidthDivisionFactor,                                                        this.AssociatedObject.MinWidth), this.AssociatedObject.ActualWidth) / this.AssociatedObject.ActualWidth;
            double otherColumnRelativeWidth = (1 - containerDivisor) / (this.AssociatedObject.ColumnDefinitions.Count - 1);

            for (var i = 0; i < this.AssociatedObject.ColumnDefinitions.Count; i++)
            {
                if (i != this.ColumnIndex)
                {
                    var otherColumn =
                        this.AssociatedObject.ColumnDefinitions[i];
                    // Each other column is removed, given its star width and reinserted at the
                    // same index i, so column order stays the same.
                    this.AssociatedObject.ColumnDefinitions.Remove(
                        otherColumn);
                    otherColumn.Width =
                        new GridLength(otherColumnRelativeWidth,
                                       GridUnitType.Star);
                    this.AssociatedObject.ColumnDefinitions.Insert(
                        i, otherColumn);
                }
            }

            var column = this.AssociatedObject.ColumnDefinitions[this.ColumnIndex];
            this.AssociatedObject.ColumnDefinitions.RemoveAt(this.ColumnIndex);
            column.Width = new GridLength(containerDivisor, GridUnitType.Star);
            this.AssociatedObject.ColumnDefinitions.Insert(this.ColumnIndex, column);
        }
    }
}
