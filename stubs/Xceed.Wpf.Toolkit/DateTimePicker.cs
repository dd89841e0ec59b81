// A stand-in for the DateTimePicker of the Xceed Extended WPF Toolkit, written from its one caller in this tree (a
// named element of the import's item details, under the toolkit's XML namespace, that binds the toolkit's Value and
// Minimum). It is the WPF DatePicker: Value is its selected date and Minimum its first date; the date is picked for
// real, the time of day is not.
using System;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    using System.Windows.Controls;

    public class DateTimePicker : DatePicker
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(DateTime?), typeof(DateTimePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((DatePicker)d).SelectedDate = (DateTime?)e.NewValue));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(nameof(Minimum), typeof(DateTime?), typeof(DateTimePicker),
            new PropertyMetadata(null, (d, e) => ((DatePicker)d).DisplayDateStart = (DateTime?)e.NewValue));

        public DateTimePicker()
        {
            SelectedDateChanged += (sender, args) => Value = SelectedDate;
        }

        public DateTime? Value
        {
            get => (DateTime?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public DateTime? Minimum
        {
            get => (DateTime?)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }
    }
}
