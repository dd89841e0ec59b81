/*
 * Stack panel that can give every child the same extent along the stacking direction and can hide
 * children that don't fit whole. Measure sizes each child naturally, then gives all children the
 * largest finite width (horizontal) or height (vertical). With ShowOnlyFullChild on, arrange keeps
 * visible only children whose slot lies fully inside the panel, numbers them from 0 through
 * LogicalPosition, and reports their summed extent. Measure first restores visibility, so every
 * pass re-tests all children.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace VelnoLin.Presentation.Controls
{
  public class UniformStackPanel : StackPanel
  {
    public bool UniformSizeOn
    {
      get { return (bool) GetValue(UniformSizeOnProperty); }
      set { SetValue(UniformSizeOnProperty, value); }
    }

    public bool ShowOnlyFullChild
    {
      get { return (bool) GetValue(ShowOnlyFullChildProperty); }
      set { SetValue(ShowOnlyFullChildProperty, value); }
    }

    public static int GetLogicalPosition(DependencyObject dependencyObject)
    {
      return (int) dependencyObject.GetValue(LogicalPositionProperty);
    }

    protected override Size MeasureOverride(Size availableSize)
    {
      // Children hidden by the previous arrange are shown again so they are measured and tested
      // for fit anew.
      if (ShowOnlyFullChild)
        foreach (UIElement child in Children)
          child.ClearValue(VisibilityProperty);

      double maxChildHeight = 0;
      double maxChildWidth = 0;

      foreach (UIElement child in Children)
      {
        if (UniformSizeOn)
        {
          // Dropping the extent pushed on an earlier pass lets Measure report the natural size;
          // otherwise the maximum could never shrink.
          if (Orientation == Orientation.Horizontal)
            child.ClearValue(WidthProperty);
          else
            child.ClearValue(HeightProperty);
        }

        child.Measure(availableSize);

        if (UniformSizeOn)
        {
          // Infinite or NaN desired sizes are skipped so an unbounded child cannot set everyone's
          // extent.
          if (!double.IsInfinity(child.DesiredSize.Width) && !double.IsNaN(child.DesiredSize.Width))
            maxChildWidth = System.Math.Max(child.DesiredSize.Width, maxChildWidth);

          if (!double.IsInfinity(child.DesiredSize.Height) && !double.IsNaN(child.DesiredSize.Height))
            maxChildHeight = System.Math.Max(child.DesiredSize.Height, maxChildHeight);

          // Runs after each child, so all children take the running maximum and the last pass
          // leaves the overall one: widths 40, 70, 55 give 40, then 70, then 70.
          foreach (FrameworkElement frameworkElement in Children.OfType<FrameworkElement>())
          {
            if (Orientation == Orientation.Horizontal)
              frameworkElement.SetCurrentValue(WidthProperty, maxChildWidth);
            else
              frameworkElement.SetCurrentValue(HeightProperty, maxChildHeight);
          }
        }
      }

      // The base StackPanel measures again with the equalized extents.
      return base.MeasureOverride(availableSize);
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
      Size newSize = base.ArrangeOverride(finalSize);

      if (ShowOnlyFullChild)
      {
        int position = 0;
        Rect finalRect = new Rect(0, 0, newSize.Width, newSize.Height);
        foreach (FrameworkElement v in Children.OfType<FrameworkElement>())
        {
          Rect layoutRect = LayoutInformation.GetLayoutSlot(v);
          // Example: horizontal, width 200, three 70-wide slots at 0, 70 and 140; the third ends
          // at 210, so it is hidden with position -1 and the others get 0 and 1.
          Visibility val = finalRect.Contains(layoutRect) ? Visibility.Visible : Visibility.Hidden;
          v.SetCurrentValue(VisibilityProperty, val);
          if (val == Visibility.Visible)
            SetLogicalPosition(v, position++);
          else
            SetLogicalPosition(v, -1);
        }

        // In that example the reported width shrinks to 140.
        newSize = SizeToFullChild(finalSize);
      }

      return newSize;
    }

    private static void SetLogicalPosition(DependencyObject dependencyObject, int value)
    {
      dependencyObject.SetValue(LogicalPositionPropertyKey, value);
    }

    private static void ShowOnlyFullChildPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      // Switching the option on forces a redraw; switching it off shows the children it hid.
      if ((bool) e.NewValue)
        ((UniformStackPanel) d).InvalidateVisual();
      else
        foreach (UIElement child in ((UniformStackPanel) d).Children)
          child.ClearValue(VisibilityProperty);
    }

    private Size SizeToFullChild(Size finalSize)
    {
      if (Orientation == Orientation.Horizontal)
      {
        // Only children reporting IsVisible count, so those just hidden are left out; the
        // cross-axis size comes from finalSize.
        double sumWidth = Children.OfType<FrameworkElement>()
                                  .Cast<FrameworkElement>()
                                  .Where(child => child.IsVisible)
                                  .Select(child => LayoutInformation.GetLayoutSlot(child))
                                  .Select(layoutRect => layoutRect.Width)
                                  .Sum();
        finalSize = new Size(sumWidth, finalSize.Height);
      }
      else
      {
        double sumHeight = Children.OfType<FrameworkElement>()
                                   .Cast<FrameworkElement>()
                                   .Where(child => child.IsVisible)
                                   .Select(child => LayoutInformation.GetLayoutSlot(child))
                                   .Select(layoutRect => layoutRect.Height)
                                   .Sum();
        finalSize = new Size(finalSize.Width, sumHeight);
      }

      return finalSize;
    }
    #region Static data

    public static readonly DependencyProperty UniformSizeOnProperty = DependencyProperty.Register("UniformSizeOn", typeof(bool), typeof(UniformStackPanel), new UIPropertyMetadata(true));

    public static readonly DependencyProperty ShowOnlyFullChildProperty = DependencyProperty.Register("ShowOnlyFullChild", typeof(bool), typeof(UniformStackPanel), new UIPropertyMetadata(false, ShowOnlyFullChildPropertyChanged));

    /// <summary>
    /// Read-only attached property, default -1, written only through this private key; readers use
    /// GetLogicalPosition.
    /// </summary>
    private static readonly DependencyPropertyKey LogicalPositionPropertyKey = DependencyProperty.RegisterAttachedReadOnly("LogicalPosition", typeof(int), typeof(UniformStackPanel), new UIPropertyMetadata(-1));

    public static readonly DependencyProperty LogicalPositionProperty = LogicalPositionPropertyKey.DependencyProperty;
    #endregion
  }
}
