/*
 * Combo box showing an enum runtime parameter's value, writing each new selection's Value back to
 * it when the parameter can be set.
 */
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Tools.ParameterTypeSystem;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Filter
{
    public partial class EnumFilterControl : UserControl
    {
        public EnumFilterControl(IEnumRuntimeParameter parameter)
        {
            Parameter = parameter;
            InitializeComponent();
            // The selection is set before subscribing, so the initial value is not written back.
            comboBox.SelectedItem = Parameter.GetValue();
            comboBox.IsEnabled    = parameter.CanSet;
            if (parameter.CanSet)
            {
              comboBox.SelectionChanged += (s, e) => Parameter.SetValue(((EnumValue)comboBox.SelectedItem).Value);
            }
        }

        public IEnumRuntimeParameter Parameter { get; private set; }
    }
}
