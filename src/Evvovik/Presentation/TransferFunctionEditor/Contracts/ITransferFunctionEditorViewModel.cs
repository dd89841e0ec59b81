using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Business.TransferFunctionEditor.Contracts;

namespace Evvovik.Presentation.TransferFunctionEditor.Contracts
{
    /// <summary>
    /// Contract of the view model TransferFunctionEditorViewModel, as the modules and views use it.
    /// </summary>
    public interface ITransferFunctionEditorViewModel : IViewModel<ITransferFunctionEditorModel>
    {
    }
}
