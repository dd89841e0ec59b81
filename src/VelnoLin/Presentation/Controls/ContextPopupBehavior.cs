using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using VelnoLin.Presentation.Common;

namespace VelnoLin.Presentation.Controls
{
    /// <summary>
    /// Represents behavior that creates a popup on left mouse button click.
    /// </summary>
    public class ContextPopupBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// A dependency property defining visual content of a popup.
        /// </summary>
        public static readonly DependencyProperty PopupContentProperty = DependencyProperty.Register(nameof(PopupContent),
            typeof (UIElement), typeof (ContextPopupBehavior), new UIPropertyMetadata((s, e) => OnPopupContentChanged(s, e)));

        private readonly Popup _popup;

        private bool _closedByElementPress;

        /// <summary>
        /// Creates the instance of <see cref="ContextPopupBehavior"/>
        /// </summary>
        public ContextPopupBehavior()
        {
            // StaysOpen false closes the popup on a click outside it, and AllowsTransparency is
            // required for the Fade animation to show.
            _popup = new Popup
            {
                Placement = PlacementMode.MousePoint,
                StaysOpen = false,
                AllowsTransparency = true,
                PopupAnimation = PopupAnimation.Fade
            };

            // Notes when the popup was closed by a press on the element itself.
            _popup.Closed += (s, e) => _closedByElementPress = Mouse.LeftButton == MouseButtonState.Pressed
                && AssociatedObject != null
                && new Rect(AssociatedObject.RenderSize).Contains(Mouse.GetPosition(AssociatedObject));
        }

        /// <summary>
        /// Visual content of a popup.
        /// </summary>
        public UIElement PopupContent
        {
            get => (UIElement) GetValue(PopupContentProperty);
            set => SetValue(PopupContentProperty, value);
        }

        /// <summary>
        /// Closes an opened context popup.
        /// </summary>
        public void Close()
        {
            _popup.IsOpen = false;
        }

        /// <inheritdoc />
        protected override void OnAttached()
        {
            base.OnAttached();

            base.AssociatedObject.PreviewMouseLeftButtonUp += OnAssociatedObjectOnPreviewMouseLeftButtonUp;

            // The popup is not part of the element's visual tree, so it inherits no data context.
            // The context is copied once here, and later changes to it are not followed.
            AttachPopupToWindowDataContext();
        }

        /// <summary>
        /// Searches for the nearest element with a data context and copies it to the popup.
        /// </summary>
        private void AttachPopupToWindowDataContext()
        {
            DependencyObject currentElement = AssociatedObject;

            FrameworkElement window = null;
            // Walks up to the visual root and takes the first element whose DataContext is
            // non-null.
            while (currentElement != null)
            {
                if (currentElement is FrameworkElement fe && fe.DataContext != null)
                {
                    window = fe;
                    break;
                }


                currentElement = VisualTreeHelper.GetParent(currentElement);
            }

            // If no element has data, the popup keeps its own DataContext.
            if (window == null)
                return;

            _popup.DataContext = window.DataContext;
        }

        private void OnAssociatedObjectOnPreviewMouseLeftButtonUp(object s, MouseButtonEventArgs e)
        {
            // Toggles popup on left mouse click.
            if (_closedByElementPress)
            {
                _closedByElementPress = false;
                return;
            }

            _popup.IsOpen = !_popup.IsOpen;
        }

        private static UIElement OnPopupContentChanged(object s, DependencyPropertyChangedEventArgs e)
        {
            var behavior = (ContextPopupBehavior) s;

            // Closes a popup when one of default or cancel buttons in content is clicked.
            if (e.NewValue is FrameworkElement frameworkElement)
            {
                RoutedEventHandler attachToDefaultButton = null;
                // Declared as null first so the lambda can refer to itself and unsubscribe.
                attachToDefaultButton = (s1, e1) =>
                {
                    // Buttons are searched only once the content is loaded, because its visual
                    // children do not exist before then.
                    var buttons = VisualTreeTools.FindChildren<Button>(frameworkElement).Where(button => button.IsDefault || button.IsCancel);
                    buttons.ForEach(button =>
                    {
                        button.Click += (s2, e2) => { behavior._popup.IsOpen = false; };
                    });

                    // Detaching prevents a reload from adding a second Click handler to each
                    // button.
                    frameworkElement.Loaded -= attachToDefaultButton;
                };

                // Loaded does not fire again for content that is already loaded, so the handler
                // runs directly.
                if (frameworkElement.IsLoaded)
                    attachToDefaultButton.Invoke(null, null);
                else
                    frameworkElement.Loaded += attachToDefaultButton;
            }

            // A null or non-UIElement value clears the popup child.
            var container = e.NewValue is UIElement ? new ContextPopupContainer(e.NewValue) : null;
            behavior._popup.Child = container;

            return container;
        }
    }
}
