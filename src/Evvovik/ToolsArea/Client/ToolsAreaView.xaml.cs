namespace Evvovik.ToolsArea.Client
{
    /// <summary>
    /// The tools area overlay: the sections with their tools, the content of the selected tool and the close button.
    /// </summary>
    public partial class ToolsAreaView
    {
        public ToolsAreaView(ToolsAreaViewModel viewModel)
        {
            InitializeComponent();
            ViewModel = viewModel;
            DataContext = viewModel;
        }

        public ToolsAreaViewModel ViewModel { get; }
    }
}
