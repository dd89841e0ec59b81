/*
 * Lets markup attach a set of input bindings to any UIElement, and applies them to the element's
 * own InputBindings only while the element is visible. Changing the attached property replaces the
 * element's bindings at once and subscribes to IsVisibleChanged. Hiding the element then clears
 * the bindings, and showing it adds the same items again.
 */
using System.Windows;
using System.Windows.Input;

namespace Evvovik.Presentation.MediaDisplay.Base
{
   public static class AttachedInputBindings
   {
      /// <summary>
      /// The default is null. The change callback does the work, and it ignores targets that are
      /// not UIElements.
      /// </summary>
      public static readonly DependencyProperty InputBindingsProperty =
         DependencyProperty.RegisterAttached("InputBindings", typeof (InputBindingCollection), typeof (AttachedInputBindings),
                                             new FrameworkPropertyMetadata(null,
                                                                           (sender, e) =>
                                                                           {
                                                                              var element = sender as UIElement;
                                                                              if (element != null)
                                                                              {
                                                                                 var inputBindings =
                                                                                    (InputBindingCollection) e.NewValue;
                                                                                 AddOrRemoveInputBindings(element,
                                                                                                          inputBindings);

                                                                                 // The handler captures this collection, so each
                                                                                 // later visibility change re-applies the collection
                                                                                 // that was set at this point.
                                                                                 element.IsVisibleChanged += (o, args) =>
                                                                                             OnIsVisibleChanged(element,
                                                                                                                inputBindings);
                                                                           }
                                                                     }));



      public static InputBindingCollection GetInputBindings(UIElement element)
      {
         var inputBindings = (InputBindingCollection) element.GetValue(InputBindingsProperty);
         // The collection is created on first read and stored, so markup can add items to the
         // returned collection. This SetValue also runs the change callback, which applies the
         // still-empty collection.
         if (inputBindings == null)
         {
            inputBindings = new InputBindingCollection();
            element.SetValue(InputBindingsProperty, inputBindings);
         }
         return inputBindings;
      }

      public static void SetInputBindings(UIElement element, InputBindingCollection inputBindings)
      {
         element.SetValue(InputBindingsProperty, inputBindings);
      }

      private static void OnIsVisibleChanged(UIElement element, InputBindingCollection inputBindings)
      {
         AddOrRemoveInputBindings(element, inputBindings);
      }

      private static void AddOrRemoveInputBindings(UIElement element, InputBindingCollection inputBindings)
      {
         // Clearing first keeps repeated calls from duplicating bindings. A hidden element ends
         // with no bindings, and a visible one ends with exactly the attached items.
         element.InputBindings.Clear();

         if (element.IsVisible)
         {
            element.InputBindings.AddRange(inputBindings);
         }
      }
   }
}
