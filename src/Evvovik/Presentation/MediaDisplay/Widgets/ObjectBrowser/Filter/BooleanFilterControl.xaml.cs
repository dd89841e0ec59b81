/*
 * Check box that mirrors a boolean runtime parameter and writes each check or uncheck back to it
 * when the parameter allows setting.
 */
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Tools.ParameterTypeSystem;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Filter
{
    public partial class BooleanFilterControl : UserControl
    {
        public BooleanFilterControl(IBooleanRuntimeParameter parameter)
        {
            Parameter = parameter;
            InitializeComponent();
            // The initial state is set before any handler is attached, so loading the current
            // value never calls SetValue.
            checkBox.IsChecked = System.Convert.ToBoolean(Parameter.GetValue());
            checkBox.IsEnabled =  parameter.CanSet;
            if (parameter.CanSet)
            {
              checkBox.Checked   +=  (s, e) => Parameter.SetValue(true);
              checkBox.Unchecked +=  (s, e) => Parameter.SetValue(false);
            }
        }

        public IBooleanRuntimeParameter Parameter { get; private set; }
    }
}
