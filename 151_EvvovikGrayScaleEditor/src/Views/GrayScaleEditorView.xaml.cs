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
        }
    }
}
