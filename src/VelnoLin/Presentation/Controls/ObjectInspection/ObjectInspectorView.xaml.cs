/*
 * Code-behind for a user control that holds its inspector view model in a dependency property, so
 * the model can be set from code or bound; the constructor only loads the control's markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Windows.Media.Media3D;
using VelnoLin.Presentation.Controls.Contracts;

namespace VelnoLin.Presentation.Controls.ObjectInspection
{
    public partial class ObjectInspectorView : UserControl
    {


        #region Dependency Properties

        /// <summary>
        /// Registered with a null default, so the view holds no model until one is assigned.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
        "ViewModel", typeof(ObjectInspectorViewModel), typeof(ObjectInspectorView), new UIPropertyMetadata(null));

        #endregion



        public ObjectInspectorView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Typed wrapper that reads and writes the value through ViewModelProperty.
        /// </summary>
        public ObjectInspectorViewModel ViewModel
        {
            get { return (ObjectInspectorViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }
    }
}
