namespace Evvovik.Presentation.TransferFunctionEditor.Contracts
{
    /// <summary>
    /// Contract of the view model TransferFunctionEditorViewModel, as the modules and views use it.
    /// </summary>
    public interface ITransferFunctionEditorViewModel
    {
    }
}
