using Evvovik.Presentation.TransferFunctionEditor.Contracts;

namespace Evvovik.Presentation.Transferfunction
{
    /// <summary>
    /// The view of the transfer function editor, shown by the layout manager with its view model as data context.
    /// </summary>
    public partial class TransferFunctionEditorView : ITransferFunctionEditorView
    {
        public TransferFunctionEditorView()
        {
            InitializeComponent();
        }

        public ITransferFunctionEditorViewModel ViewModel
        {
            get { return DataContext as ITransferFunctionEditorViewModel; }
            set { DataContext = value; }
        }
    }
}
