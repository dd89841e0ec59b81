namespace Evvovik.Presentation.MediaDisplay
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Interactivity;

    /// <summary>
    /// Adds scale and crop adorners to the element. Each adorner's Visibility follows the
    /// IsEditable attached property on that element.
    /// </summary>
    public class FrameEditBehavior : Behavior<FrameworkElement>
    {
        
        private static BooleanToVisibilityConverter _booleanToVisibilityConverter = new BooleanToVisibilityConverter();

        /// <summary>
        ///   The IsEditableProperty property which allows the element to be in edit state (resize / crop)
        /// </summary>
        public static readonly DependencyProperty IsEditableProperty =
            DependencyProperty.RegisterAttached(
                "IsEditable", 
                typeof(bool), 
                typeof(FrameEditBehavior),
                new UIPropertyMetadata(false));
        
        private Evvovik.Presentation.MediaDisplay.FrameCrop.FrameCropAdorner _cropAdorner;

        private Evvovik.Presentation.MediaDisplay.FrameScale.FrameScaleAdorner _scaleAdorner;

        /// <summary>
        ///   Gets a value indicating whether IsEditable.
        /// </summary>
        public static bool GetIsEditable(DependencyObject dependencyObject)
        {
            return (bool)dependencyObject.GetValue(IsEditableProperty);
        }

        /// <summary>
        /// Sets a value indicating whether IsEditable.
        /// </summary>
        public static void SetIsEditable(DependencyObject dependencyObject, bool value)
        {
            dependencyObject.SetValue(IsEditableProperty, value);
        }
        
        /// <summary>
        /// Called after the behavior is attached to the AssociatedObject.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            // There is no adorner layer before the element is in a visual tree with a decorator
            // above it. In that case the adorners are made once the element is loaded.
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this.AssociatedObject);
            if (adornerLayer != null)
            {
                // Scale adorner is added first, so the crop adorner is layered above it.
                _scaleAdorner = new Evvovik.Presentation.MediaDisplay.FrameScale.FrameScaleAdorner(this.AssociatedObject);
                this.BindToIsEditable(_scaleAdorner);
                adornerLayer.Add(_scaleAdorner);
                this._cropAdorner = new Evvovik.Presentation.MediaDisplay.FrameCrop.FrameCropAdorner(this.AssociatedObject);
                this.BindToIsEditable(_cropAdorner);
                adornerLayer.Add(_cropAdorner);
            }
            else
            {
                this.AssociatedObject.Loaded += this.OnAssociatedObjectLoaded;
            }
        }

        private void OnAssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            this.AssociatedObject.Loaded -= this.OnAssociatedObjectLoaded;
            this.OnAttached();
        }

        /// <summary>
        /// Called when the behavior is being detached from its AssociatedObject, but before it has actually occurred.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.Loaded -= this.OnAssociatedObjectLoaded;
            var adornerLayer = AdornerLayer.GetAdornerLayer(this.AssociatedObject);
            if (adornerLayer != null)
            {
                // Remove is called only when a layer exists; the fields are null when attaching
                // found no layer.
                if (_cropAdorner != null)
                {
                    adornerLayer.Remove(_cropAdorner);
                }

                if (_scaleAdorner != null)
                {
                    adornerLayer.Remove(_scaleAdorner);
                }
            }

            if (_cropAdorner != null)
            {
                BindingOperations.ClearAllBindings(_cropAdorner);
            }

            if (_scaleAdorner != null)
            {
                BindingOperations.ClearAllBindings(_scaleAdorner);
            }

            _cropAdorner = null;
            _scaleAdorner = null;
        }

        /// <summary>
        /// One-way binding from the element's IsEditable value: true gives Visible, false gives
        /// Collapsed.
        /// </summary>
        private void BindToIsEditable(FrameworkElement adorner)
        {
            Binding bindingToIsEditable = new Binding
                                          {
                                              Path = new PropertyPath(IsEditableProperty),
                                              Source = this.AssociatedObject,
                                              Mode = BindingMode.OneWay,
                                              Converter = _booleanToVisibilityConverter
                                          };
            adorner.SetBinding(UIElement.VisibilityProperty, bindingToIsEditable);
        }
    }
}
