using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Debugging;
using Evvovik.Presentation.VolumeAdjustment.Contracts;
using System.CodeDom.Compiler;

namespace Evvovik.Presentation.VolumeAdjustment
{
    /// <summary>
    /// Interaction logic for VolumeAdjustmentScreenView.xaml
    /// </summary>
    public partial class VolumeAdjustmentScreenView : IVolumeAdjustmentScreenView
    {
        private IVolumeAdjustmentScreenViewModel _viewModel;

        #region Ctor

        /// <summary>
        /// Creates a new instance of type <see cref="VolumeAdjustmentScreenView"/>.
        /// </summary>
        public VolumeAdjustmentScreenView()
        {
            InitializeComponent();
            if (DesignTime.IsInDesignMode == false)
                this.RegisterForDebug();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or Sets the ViewModel.
        /// </summary>
        public IVolumeAdjustmentScreenViewModel ViewModel
        {
            get { return _viewModel; }
            set
            {
                // The view model is also the DataContext, so the XAML bindings resolve against it.
                // A null value clears the bindings.
                _viewModel = value;
                DataContext = _viewModel;
            }
        }

        #endregion
    }
}
