/*
 * Edits one numeric runtime parameter through an adjuster control. It shows the value as a double
 * and writes changes back only when the parameter can be set.
 */
using System;
using System.Windows.Controls;
using VelnoLin.Tools.ParameterTypeSystem;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Filter
{
    public partial class NumericFilterControl : UserControl
    {
        public NumericFilterControl(IRuntimeParameter runtimeParameter)
        {
            Parameter = runtimeParameter;
            InitializeComponent();
            parameterAdjust.Value = Convert.ToDouble(Parameter.GetValue());
            parameterAdjust.IsEnabled = runtimeParameter.CanSet;
            if (runtimeParameter.CanSet)
                parameterAdjust.ValueChanged += () => Parameter.SetValue(parameterAdjust.Value);
        }

        public IRuntimeParameter Parameter { get; private set; }
    }
}
