using System.Windows.Controls;

namespace VelnoLin.Presentation.Controls
{
    /// <summary>
    /// The date entry of the patient editors: a date picker whose date is also read and written as text.
    /// </summary>
    public class CustomDatePicker : DatePicker
    {
    }
}
