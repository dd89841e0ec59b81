/*
 * Provides a toggle-button form of widget view whose view model lives in its DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using VelnoLin.Fundamentals.UI.Controls;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Widgets.Contracts;

namespace VelnoLin.Shell.Widgets.ButtonWidget
{
    /// <summary>
    /// A Toggled button that can also have an icon.
    /// </summary>
    public class ToggleButtonWidgetView : IconToggleButton, IWidgetView
    {
        static ToggleButtonWidgetView()
        {
            // Points the default style key at this type, so WPF looks up a style defined for
            // ToggleButtonWidgetView rather than the base IconToggleButton style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToggleButtonWidgetView), new FrameworkPropertyMetadata(typeof(ToggleButtonWidgetView)));
        }

        public IWidgetViewModel ViewModel
        {
            get
            {
                // Throws InvalidCastException when DataContext holds a non-null object that is not
                // an IWidgetViewModel; a null DataContext simply returns null.
                return (IWidgetViewModel)this.DataContext;
            }
            set
            {
                this.DataContext = value;
            }
        }
    }
}
