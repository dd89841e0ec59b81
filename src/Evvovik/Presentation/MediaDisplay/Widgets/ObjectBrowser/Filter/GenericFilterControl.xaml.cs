/*
 * Builds an editor panel from the runtime parameters of the bound MetaType. Whenever MetaType
 * changes, the panel is cleared and refilled with one control per parameter. Numeric controls come
 * first, with double parameters before integer ones, and both kinds use NumericFilterControl.
 * Boolean, enum and string controls follow, so the panel is ordered by parameter kind.
 */
using VelnoLin.Tools;
using VelnoLin.Tools.ParameterTypeSystem;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Filter
{
    public partial class GenericFilterControl : UserControl
    {
        /// <summary>
        /// WPF calls this callback when the effective MetaType value changes, which rebuilds the
        /// parameter panel.
        /// </summary>
        public static readonly DependencyProperty MetaTypeProperty = DependencyProperty.Register("MetaType", typeof(MetaType), typeof(GenericFilterControl), new PropertyMetadata(delegate(DependencyObject s, DependencyPropertyChangedEventArgs e)
        {
            ((GenericFilterControl)(object)s).CreateGenericView();
        }));

        public static readonly DependencyProperty CustomFilterViewProperty = DependencyProperty.Register("CustomFilterView", typeof(object), typeof(GenericFilterControl), new PropertyMetadata(delegate (DependencyObject s, DependencyPropertyChangedEventArgs e)
        {
            ((GenericFilterControl)(object)s).OnFilterViewChanged();
        }));

        public MetaType MetaType
        {
            get { return (MetaType) GetValue(MetaTypeProperty); }
            set { SetValue(MetaTypeProperty, value); }
        }

        public object CustomFilterView
        {
            get { return GetValue(CustomFilterViewProperty); }
            set { SetValue(CustomFilterViewProperty, value); }
        }

        public GenericFilterControl()
        {
            InitializeComponent();
        }

        private void OnFilterViewChanged()
        {

        }

        private void CreateGenericView()
        {
            // Clearing first stops a rebuild from stacking duplicate controls, and setting
            // MetaType to null leaves an empty panel.
            parameterPanel.Children.Clear();
            if (MetaType == null)
                return;

            // The double parameters are cast to IRuntimeParameter so they can be joined with the
            // integer ones into one sequence for NumericFilterControl.
            MetaType.GetRuntimeParametersOfType<IDoubleRuntimeParameter>().Cast<IRuntimeParameter>().Concat(
                MetaType.GetRuntimeParametersOfType<IIntegerRuntimeParameter>()).Select(it => new NumericFilterControl(it))
                .ForEach(it => parameterPanel.Children.Add(it));

            MetaType.GetRuntimeParametersOfType<IBooleanRuntimeParameter>().Select(it => new BooleanFilterControl(it))
                .ForEach(it => parameterPanel.Children.Add(it));

            MetaType.GetRuntimeParametersOfType<IEnumRuntimeParameter>().Select(it => new EnumFilterControl(it))
                .ForEach(it => parameterPanel.Children.Add(it));

            MetaType.GetRuntimeParametersOfType<IStringRuntimeParameter>().Select(it => new StringFilterControl(it))
                .ForEach(it => parameterPanel.Children.Add(it));
        }
    }
}
