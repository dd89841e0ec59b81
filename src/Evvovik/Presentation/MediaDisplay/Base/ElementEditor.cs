/*
 * Base for controls that edit another element. AdornedElement holds that element, and the bubbling
 * ElementEdited routed event, carried by ElementEditedEventArgs, reports a finished edit to
 * ancestors.
 */
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.Presentation.MediaDisplay.Base
{
   public class ElementEditedEventArgs : RoutedEventArgs
   {
      public ElementEditedEventArgs(RoutedEvent routedEvent)
         : base(routedEvent)
      {
      }
   }

   public abstract class ElementEditor : Control
   {
      public static readonly DependencyProperty AdornedElementProperty = DependencyProperty.Register(
         "AdornedElement", typeof(UIElement), typeof(ElementEditor));

      /// <summary>
      /// The element edited routed event.
      /// </summary>
      public static readonly RoutedEvent ElementEditedEvent =
         EventManager.RegisterRoutedEvent(
            "ElementEdited", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ElementEditor));

      /// <summary>
      /// Handlers go through the routed event system, so listeners on any ancestor also receive the
      /// event as it bubbles.
      /// </summary>
      public event RoutedEventHandler ElementEdited
      {
         add { AddHandler(ElementEditedEvent, value); }
         remove { RemoveHandler(ElementEditedEvent, value); }
      }

      public UIElement AdornedElement
      {
         get { return (UIElement) GetValue(AdornedElementProperty); }
         set { SetValue(AdornedElementProperty, value); }
      }
   }
}
