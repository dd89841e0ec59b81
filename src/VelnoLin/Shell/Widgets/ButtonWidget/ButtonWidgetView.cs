using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Widgets.Contracts;

namespace VelnoLin.Shell.Widgets.ButtonWidget
{
    /// <summary>
    /// Plain command button for the widget area. The view model is kept as the DataContext, so
    /// bindings in the default style resolve against it.
    /// </summary>
    public class ButtonWidgetView : VelnoLin.Shell.Docking.DockableViewIconButton, IWidgetView
    {
        static ButtonWidgetView()
        {
            //This OverrideMetadata call tells the system that this element wants to provide a style that is different than its base class.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonWidgetView), new FrameworkPropertyMetadata(typeof(ButtonWidgetView)));
        }

        /// <summary>
        /// The getter casts the DataContext and throws if something else is assigned there.
        /// </summary>
        public IWidgetViewModel ViewModel
        {
            get
            {
                return (IWidgetViewModel)DataContext;
            }
            set
            {
                this.DataContext = value;
            }
        }
    }
}
