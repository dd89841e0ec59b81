/*
 * A custom WPF control with no members of its own; its static constructor makes it look up its
 * default style by its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.Presentation.PatientManagement
{
    public class PatientTextDisplay : Control
    {
        static PatientTextDisplay()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (PatientTextDisplay),
                                                     new FrameworkPropertyMetadata(typeof (PatientTextDisplay)));
        }
    }
}
