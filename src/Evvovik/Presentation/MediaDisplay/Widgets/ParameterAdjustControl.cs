/*
 * Defines a lookless control with a heading, a minimum, a maximum and a value, all stored as
 * dependency properties so a template or a binding can drive them. The static constructor
 * registers the properties and points the default style key at this type, so the control's look
 * comes from a style keyed to it. Every change to Value, whether set in code or through a binding,
 * raises the plain ValueChanged event.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.Presentation.MediaDisplay.Widgets
{
    public class ParameterAdjustControl : Control
    {
        public static readonly DependencyProperty HeadingProperty;
        public static readonly DependencyProperty MaximumProperty;
        public static readonly DependencyProperty MinimumProperty;
        public static readonly DependencyProperty ValueProperty;

        static ParameterAdjustControl()
        {
            // Without this override, the control would take its parent's default style and the
            // template keyed to ParameterAdjustControl would not be applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ParameterAdjustControl), 
                new FrameworkPropertyMetadata(typeof(ParameterAdjustControl)));

            HeadingProperty = DependencyProperty.Register("Heading", typeof(string), typeof(ParameterAdjustControl),
                new PropertyMetadata(null));
            // Maximum and Minimum both default to 0.0, and the code never clamps Value against
            // them; any range is up to whoever binds them.
            MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(ParameterAdjustControl), 
                new PropertyMetadata(0.0));
            MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(ParameterAdjustControl),
                new PropertyMetadata(0.0));
            // The callback fires only when the effective value actually changes, so setting the
            // same Value twice raises ValueChanged once.
            ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(ParameterAdjustControl), 
                new PropertyMetadata(0.0, (s, e) => ((ParameterAdjustControl)s).OnValueChanged()));
        }

        public string Heading
        {
            get { return (string)GetValue(HeadingProperty); }
            set { SetValue(HeadingProperty, value); }
        }
        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }
        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public event Action ValueChanged;

        private void OnValueChanged()
        {
            // The event is null when it has no subscribers, so it is raised only after this check.
            if (ValueChanged != null)
                ValueChanged();
        }
    }
}
