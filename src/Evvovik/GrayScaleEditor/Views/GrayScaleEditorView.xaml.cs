using System.Windows.Input;
using Evvovik.GrayScaleEditor.ViewModels;

namespace Evvovik.GrayScaleEditor.Views
{
    /// <summary>
    /// Interaction logic for GrayScaleEditorView.xaml
    /// </summary>
    internal sealed partial class GrayScaleEditorView
    {
        public GrayScaleEditorViewModel ViewModel
        {
            // Throws if DataContext holds another type.
            get { return (GrayScaleEditorViewModel) this.DataContext; }
            set { this.DataContext = value; }
        }

        public GrayScaleEditorView(GrayScaleEditorViewModel grayScaleEditorViewModel)
        {
            this.ViewModel = grayScaleEditorViewModel;
            InitializeComponent();
            // Marking every double click handled here stops it from reaching child controls or the
            // surrounding window.
            this.AddHandler(PreviewMouseDoubleClickEvent,
                            new MouseButtonEventHandler((sender, args) => { args.Handled = true; }));

            // The window's bounds as the view model has them; moving either bound applies both, and a reset shows
            // the restored window.
            ShowWindow();
            LowerValue.ValueChanged += (sender, args) => ViewModel.ApplyRelativeValues(LowerValue.Value, UpperValue.Value);
            UpperValue.ValueChanged += (sender, args) => ViewModel.ApplyRelativeValues(LowerValue.Value, UpperValue.Value);
            ViewModel.ResetDone += (sender, args) => ShowWindow();
        }

        private void ShowWindow()
        {
            // Both bounds are read before either is shown: showing the lower one applies it with the old upper one.
            var lower = ViewModel.RelativeCenter - ViewModel.RelativeWidth / 2;
            var upper = ViewModel.RelativeCenter + ViewModel.RelativeWidth / 2;
            LowerValue.Value = lower;
            UpperValue.Value = upper;
        }
    }
}
