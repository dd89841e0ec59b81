using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.TransferFunctionEditor.Contracts
{
    /// <summary>
    /// Contract of the view of the transfer function editor, as the modules and views use it.
    /// </summary>
    public interface ITransferFunctionEditorView : IView<ITransferFunctionEditorViewModel>
    {
    }
}
