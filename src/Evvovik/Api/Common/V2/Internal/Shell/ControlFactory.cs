/*
 * Builds two kinds of shell controls for callers: a slider with an icon, and an icon button. Any
 * optional slider setting left null keeps the control's own default. Both controls forward user
 * actions to the supplied callbacks.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VelnoLin.Presentation.Controls.PotiButton;
using VelnoLin.Shell.Widgets.ButtonWidget;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.ButtonWidget;
using Evvovik.Api.Common.V2.Shell;

namespace Evvovik.Api.Common.V2.Internal.Shell
{
    internal class ControlFactory : IControlFactory
    {
        public UIElement CreatePoti(string text, Uri iconUri, Action<double> onValueChanged, bool? showPercentage = null, double? defaultValue = null, double? minimum = null, double? maximum = null, double? smallChange = null, double? largeChange = null, string tooltip = null)
        {
            var poti = new PotiSlider
            {
                Text = text,
                IconBrush = new ImageBrush(new BitmapImage(iconUri))
            };

            // Each `?? poti.X` keeps the control's built-in value when the argument is omitted.
            poti.ShowPercentage = showPercentage ?? poti.ShowPercentage;

            poti.DefaultValue = defaultValue ?? poti.DefaultValue;
            // The starting value follows the default. With defaultValue 50, both DefaultValue and
            // Value become 50; without it, Value takes the control's own default.
            poti.Value = defaultValue ?? poti.DefaultValue;

            poti.Minimum = minimum ?? poti.Minimum;
            poti.Maximum = maximum ?? poti.Maximum;
            poti.SmallChange = smallChange ?? poti.SmallChange;
            poti.LargeChange = largeChange ?? poti.LargeChange;

            // Without a tooltip, the label text doubles as the tooltip.
            poti.ToolTip = tooltip ?? text;
            // The handler is attached only after the values above are set, and it reads the
            // slider's Value rather than the event arguments.
            poti.ValueChanged += (s, e) => onValueChanged(poti.Value);

            return poti;
        }

        public UIElement CreateIconButton(Uri iconUri, Action onClick)
        {
            var buttonWidgetView = new ButtonWidgetView
            {
                ViewModel =
                    new CommandWidgetViewModel<object>(new WrappingIconWidgetModel(() => { }),
                        new CommandWidgetVisualizationInfo {Icon = iconUri.AbsolutePath})
            };

            buttonWidgetView.Click += (s, e) => onClick();

            return buttonWidgetView;
        }

    }
}
