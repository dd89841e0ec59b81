// A stand-in for the DateTimePicker of the Xceed Extended WPF Toolkit, written from its one caller in this tree (a
// named element of a page, under the toolkit's XML namespace, that no code reads). It is the WPF DatePicker: the date
// is picked for real, the time of day is not.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    using System.Windows.Controls;

    public class DateTimePicker : DatePicker
    {
    }
}
