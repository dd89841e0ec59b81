using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Interactivity;
using Microsoft.Expression.Interactivity.Core;
using VelnoLin.Shell.Widgets.ButtonWidget;
using VelnoLin.Tools.Extensions;
using Evvovik.Business.MediaDisplay.Widgets;
using EventTrigger = System.Windows.Interactivity.EventTrigger;
using TriggerCollection = System.Windows.Interactivity.TriggerCollection;

namespace Evvovik.Presentation.MediaDisplay.Widgets
{
    /// <summary>
    /// Create a context menu that appears when the widget is clicked
    /// </summary>
    public class ContextMenuOnLeftClickProperties
    {
        /// <summary>
        /// Identifies the Activate property.
        /// </summary>
        public static readonly DependencyProperty ActivateProperty = DependencyProperty.RegisterAttached(
                "Activate",
                typeof(bool),
                typeof(ContextMenuOnLeftClickProperties),
                new PropertyMetadata(
                    false,
                    (dp, args) => ButtonChanged(dp as ButtonWidgetView, (bool)args.OldValue, (bool)args.NewValue)));


        /// <summary>
        /// Sets the activate.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public static void SetActivate(UIElement element, bool value)
        {
            element.SetValue(ActivateProperty, value);
        }

        /// <summary>
        /// Gets the activate.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>True, when the context menu gets opened on a left click.</returns>
        public static bool GetActivate(UIElement element)
        {
            return (bool)element.GetValue(ActivateProperty);
        }

        /// <summary>
        /// Buttons the changed.
        /// </summary>
        /// <param name="widgetView">The widget view.</param>
        /// <param name="oldValue">if set to <c>true</c> the old property is true.</param>
        /// <param name="newValue">if set to <c>true</c> [new value].</param>
        private static void ButtonChanged(ButtonWidgetView widgetView, bool oldValue, bool newValue)
        {
            // Hooks only on a real false/true transition; removing before adding keeps a single
            // subscription even if the value is toggled repeatedly.
            if (widgetView == null || oldValue == newValue)
            {
                return;
            }

            // The setup runs on visibility change, not on data context change, so it happens each
            // time the button becomes visible.
            widgetView.IsVisibleChanged -= ButtonDataContextChanged;
            widgetView.IsVisibleChanged += ButtonDataContextChanged;
        }

        /// <summary>
        /// Buttons the data context changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void ButtonDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only becoming visible triggers setup; hiding leaves the current triggers and
            // behavior in place.
            if ((bool)e.NewValue)
            {
                UpdateRequiredSettings(sender as ButtonWidgetView);
            }
        }

        /// <summary>
        /// Updates the required settings.
        /// </summary>
        /// <param name="widgetView">The button.</param>
        private static void UpdateRequiredSettings(Button widgetView)
        {
            if (widgetView == null)
            {
                return;
            }

            // A context menu lives outside the visual tree and does not inherit the button's
            // DataContext, so it is copied explicitly for its item bindings.
            widgetView.ContextMenu.DataContext = widgetView.DataContext;

            // Without a placement target the menu would open relative to the mouse rather than the
            // button.
            widgetView.ContextMenu.PlacementTarget = widgetView;

            // Each visible transition adds another Closed handler; the handler only resets a flag,
            // so repeated runs set it to false several times.
            widgetView.ContextMenu.Closed += (s, e) =>
                {
                    widgetView.DataContext.InvokeIfTypeIs<ChangeMediaFrameTypeWidgetViewModel>(
                        vm => vm.Model.InvokeIfTypeIs<ChangeMediaFrameTypeWidget>(
                            i => i.ShowSelectableFrameTypes = false));
                };

            // Detach first so repeated visibility changes do not stack duplicate behaviors and
            // triggers.
            DetachBehavior(widgetView);
            DetachEventTrigger(widgetView);
            AttachBehavior(widgetView);
            AttachEventTrigger(widgetView);
        }

        /// <summary>
        /// Attaches the behavior.
        /// </summary>
        /// <param name="button">The button.</param>
        private static void AttachBehavior(Button button)
        {
            ExecuteBehaviorAction(button, b => b.Add(CreateBehavior()));
        }

        /// <summary>
        /// Detaches the behavior.
        /// </summary>
        /// <param name="button">The button.</param>
        private static void DetachBehavior(Button button)
        {
            // Removes only the first DisableRightButtonOfContextMenuBehavior; other behaviors on
            // the button are kept.
            ExecuteBehaviorAction(button, b => b.Remove(b.FirstOrDefault(i => i.GetType() == typeof(DisableRightButtonOfContextMenuBehavior))));
        }

        /// <summary>
        /// Attaches the behavior.
        /// </summary>
        /// <param name="button">The button.</param>
        /// <param name="behaviorAction">The behavior action.</param>
        private static void ExecuteBehaviorAction(Button button, System.Action<BehaviorCollection> behaviorAction)
        {
            var iabc = Interaction.GetBehaviors(button);
            if (iabc != null)
            {
                behaviorAction(iabc);
            }
        }

        /// <summary>
        /// Creates the behavior.
        /// </summary>
        /// <returns>the created behavior</returns>
        private static Behavior CreateBehavior()
        {
            return new DisableRightButtonOfContextMenuBehavior();
        }

        /// <summary>
        /// Attaches the event trigger.
        /// </summary>
        /// <param name="button">The button.</param>
        private static void AttachEventTrigger(Button button)
        {
            ExecuteTriggerAction(button, t => t.Add(CreateButtonEventTrigger(button)));
            // The menu trigger is built from the DataContext copied in UpdateRequiredSettings, so
            // that copy must happen before this call.
            ExecuteTriggerAction(button.ContextMenu, t => t.Add(CreateContextMenuEventTrigger(button.ContextMenu)));
        }

        /// <summary>
        /// Detaches the event trigger.
        /// </summary>
        /// <param name="button">The button.</param>
        private static void DetachEventTrigger(Button button)
        {
            // Clear removes every trigger on the button and menu, including any not created here.
            ExecuteTriggerAction(button, t => t.Clear());
            ExecuteTriggerAction(button.ContextMenu, t => t.Clear());
        }

        /// <summary>
        /// Executes the trigger action.
        /// </summary>
        /// <param name="button">The button.</param>
        /// <param name="behaviorAction">The behavior action.</param>
        private static void ExecuteTriggerAction(DependencyObject button, System.Action<TriggerCollection> behaviorAction)
        {
            var iabc = Interaction.GetTriggers(button);
            if (iabc != null)
            {
                behaviorAction(iabc);
            }
        }

        /// <summary>
        /// Creates the context menu event trigger.
        /// </summary>
        /// <param name="contextMenu">The context menu.</param>
        /// <returns>Returns an event trigger for a context menu.</returns>
        private static EventTrigger CreateContextMenuEventTrigger(ContextMenu contextMenu)
        {
            var closeContextMenuTrigger = new EventTrigger { EventName = ContextMenu.ClosedEvent.Name };
            closeContextMenuTrigger.Actions.Add(CreateIsChangingViewMenuOpenPropertyChangePropertyAction(contextMenu));
            return closeContextMenuTrigger;
        }

        /// <summary>
        /// Creates the button event trigger.
        /// </summary>
        /// <param name="button">The button.</param>
        /// <returns>Returns the button event trigger.</returns>
        private static EventTrigger CreateButtonEventTrigger(Button button)
        {
            // Only the click trigger is returned and attached; the double-click trigger is built
            // but never added.
            var clickTrigger = new EventTrigger { EventName = ButtonBase.ClickEvent.Name };
            var doubleClickTrigger = new EventTrigger { EventName = Control.MouseDoubleClickEvent.Name };
            clickTrigger.Actions.Add(CreateIsOpenPropertyChangePropertyAction(button));
            doubleClickTrigger.Actions.Add(CreateIsOpenPropertyChangePropertyAction(button));
            return clickTrigger;
        }

        /// <summary>
        /// Creates the is open property change property action.
        /// </summary>
        /// <param name="button">The button.</param>
        /// <returns> Returns the is open property change property action. </returns>
        private static ChangePropertyAction CreateIsOpenPropertyChangePropertyAction(Button button)
        {
            var changePropertyAction = new ChangePropertyAction { PropertyName = "IsOpen", Value = true };
            // Bound to the button's ContextMenu property so the action targets whichever menu the
            // button currently holds.
            BindingOperations.SetBinding(changePropertyAction, TargetedTriggerAction.TargetObjectProperty, new Binding("ContextMenu") { Source = button });
            return changePropertyAction;
        }
        
        /// <summary>
        /// Creates the is changing view menu open property change property action.
        /// </summary>
        /// <param name="contextMenu">The contextMenu.</param>
        /// <returns> Returns the is changing view menu open property for the given frame </returns>
        private static ChangePropertyAction CreateIsChangingViewMenuOpenPropertyChangePropertyAction(ContextMenu contextMenu)
        {
            var changePropertyAction = new ChangePropertyAction { PropertyName = "ShowSelectableFrameTypes", Value = false };
            // The source is the DataContext at creation time; a later DataContext change is picked
            // up only when setup runs again.
            BindingOperations.SetBinding(changePropertyAction, TargetedTriggerAction.TargetObjectProperty, new Binding("Model") { Source = contextMenu.DataContext });
            return changePropertyAction;
        }
    }
}
