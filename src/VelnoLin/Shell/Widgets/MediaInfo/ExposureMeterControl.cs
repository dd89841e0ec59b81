/*
 * Subclasses the base exposure meter control so WPF looks up a default style keyed to this type,
 * whose template declares a Border background part and a thumb element.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelnoLin.Shell.Widgets.MediaInfo
{
    [TemplatePart(Name = "PART_Background", Type = typeof(Border))]
    [TemplatePart(Name = "PART_Thumb", Type = typeof(FrameworkElement))]
    public class ExposureMeterControl : VelnoLin.Fundamentals.UI.Controls.ExposureMeterControl
    {
        static ExposureMeterControl()
        {
            // Without this override the control would keep the base type's style key and take the
            // base control's theme style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ExposureMeterControl),
                new FrameworkPropertyMetadata(typeof(ExposureMeterControl)));
        }
    }
}
