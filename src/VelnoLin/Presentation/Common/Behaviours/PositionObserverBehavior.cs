/*
 * Keeps ObservedX and ObservedY set to the attached element's top-left corner, measured in
 * RelativeElement's coordinates. The position is recomputed on every LayoutUpdated of the attached
 * element, and again whenever RelativeElement is assigned. The handler is subscribed in OnAttached
 * and removed in OnDetaching. If the element is not inside RelativeElement, the values keep their
 * last setting.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;

namespace VelnoLin.Presentation.Common.Behaviours
{
    /// <summary>
    /// Monitors the movement of the attached element.
    /// </summary>
    public class PositionObserverBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Registered without metadata, so ObservedX and ObservedY start at 0 until the first
        /// successful measurement.
        /// </summary>
        public static readonly DependencyProperty ObservedXProperty;

        public static readonly DependencyProperty ObservedYProperty;

        public double ObservedX { get => (double)GetValue(ObservedXProperty); set => SetValue(ObservedXProperty, value); }

        public double ObservedY { get => (double)GetValue(ObservedYProperty); set => SetValue(ObservedYProperty, value); }

        public static readonly DependencyProperty RelativeElementProperty;

        public UIElement RelativeElement { get => (UIElement)GetValue(RelativeElementProperty); set => SetValue(RelativeElementProperty, value); }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.LayoutUpdated += AssociatedObjectLayoutUpdated;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.LayoutUpdated -= AssociatedObjectLayoutUpdated;
            base.OnDetaching();
        }

        static PositionObserverBehavior()
        {
            ObservedXProperty = DependencyProperty.Register("ObservedX", typeof(double), typeof(PositionObserverBehavior));
            ObservedYProperty = DependencyProperty.Register("ObservedY", typeof(double), typeof(PositionObserverBehavior));

            RelativeElementProperty = DependencyProperty.Register("RelativeElement", typeof(UIElement), typeof(PositionObserverBehavior),
                new PropertyMetadata(null, HandleRelativeElementChanged));
        }

        private static void HandleRelativeElementChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            if (!(dependencyObject is PositionObserverBehavior phraseElementPositionObserver))
                return;

            phraseElementPositionObserver.OnRelativeElementChanged();
        }

        private void OnRelativeElementChanged()
        {
            // The handler ignores its arguments, so calling it directly measures at once rather
            // than waiting for the next layout pass.
            AssociatedObjectLayoutUpdated(this, null);
        }

        private void AssociatedObjectLayoutUpdated(object sender, EventArgs eventArgs)
        {
            if (AssociatedObject == null)
                return;

            if (RelativeElement == null)
                return;

            // TransformToAncestor throws unless RelativeElement is an ancestor, so this check must
            // stay before the transform.
            if (!RelativeElement.IsAncestorOf(AssociatedObject))
                return;

            // Transforming the origin gives the corner offset. For example, a child laid out 10
            // right and 5 down inside RelativeElement yields ObservedX=10 and ObservedY=5.
            var translatedPosition = AssociatedObject.TransformToAncestor(RelativeElement).Transform(new Point(0, 0));
            ObservedX = translatedPosition.X;
            ObservedY = translatedPosition.Y;
        }
    }
}
