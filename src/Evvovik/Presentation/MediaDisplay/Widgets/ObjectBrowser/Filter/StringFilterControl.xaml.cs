/*
 * Binds one string runtime parameter to a text box, which is disabled when the parameter cannot be
 * set.
 */
using System.Windows.Controls;
using VelnoLin.Tools.ParameterTypeSystem;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Filter
{
    public partial class StringFilterControl : UserControl
    { 
        public StringFilterControl(IStringRuntimeParameter parameter)
        {
            Parameter = parameter;
            InitializeComponent();
            textBox.Text = Parameter.GetValue();
            textBox.IsEnabled = parameter.CanSet;
            // Every text change writes the parameter. The handler is attached after the initial
            // text is loaded, so loading writes nothing back.
            if (parameter.CanSet)
                textBox.TextChanged += (s, e) => Parameter.SetValue(textBox.Text);
        }

        public IStringRuntimeParameter Parameter { get; private set; }
    }
}
