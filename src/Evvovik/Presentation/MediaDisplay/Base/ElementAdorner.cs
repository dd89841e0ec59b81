/*
 * Hosts one ContentControl in an adorner layer over a FrameworkElement, rendering a DataTemplate
 * against the adorned element's DataContext. The control lives in a VisualCollection that
 * VisualChildrenCount and GetVisualChild report. ArrangeOverride stretches the control over the
 * adorner's full size, so SetAdorningElement must run before the adorner is arranged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using VelnoLin.Shell;

namespace Evvovik.Presentation.MediaDisplay.Base
{
   public class ElementAdorner : Adorner
   {
      private VisualCollection visualChildren;
      private ContentControl _contentControl;

      static ElementAdorner()
      {
         FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
           typeof(ElementAdorner), new FrameworkPropertyMetadata(typeof(ElementAdorner)));
      }

      public ElementAdorner(FrameworkElement adornedElement) : base(adornedElement)
      {
         this.visualChildren = new VisualCollection(this);
      }

      protected override int VisualChildrenCount
      {
         get { return this.visualChildren.Count; }
      }

      /// <summary>
      /// Each call adds a new ContentControl. The field then points to the newest one, which is the
      /// only one ArrangeOverride arranges.
      /// </summary>
      public void SetAdorningElement(DataTemplate template)
      {
         _contentControl = new ContentControl();
         _contentControl.ContentTemplate = template;
         // Content is assigned once rather than bound, so later DataContext changes on the adorned
         // element are not picked up.
         _contentControl.Content = ((FrameworkElement)AdornedElement).DataContext;

         visualChildren.Add(_contentControl);
      }

      protected override Size ArrangeOverride(Size finalSize)
      {
         _contentControl.Arrange(new Rect(finalSize));
         
         return finalSize;
      }

      protected override Visual GetVisualChild(int index)
      {
         return visualChildren[index];
      }

      private void EnforceSize(FrameworkElement adornedElement)
      {
         // Fills an unset size from the adorned element's desired size and caps the control at the
         // parent's actual size. double.Equals treats NaN as equal to NaN, unlike ==, so this
         // check detects an unset Width.
         if (_contentControl.Width.Equals(double.NaN))
         {
            _contentControl.Width = adornedElement.DesiredSize.Width;
         }
         if (_contentControl.Height.Equals(double.NaN))
         {
            _contentControl.Height = adornedElement.DesiredSize.Height;
         }
         var parent = adornedElement.Parent as FrameworkElement;
         if (parent != null)
         {
            _contentControl.MaxHeight = parent.ActualHeight;
            _contentControl.MaxWidth = parent.ActualWidth;
         }
      }
   }
}
