using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement.Contracts.TransferFunction;
using Evvovik.Presentation.TransferFunctionEditor.Contracts;

namespace Evvovik.Presentation.TransferFunctionEditor
{
    /// <summary>
    /// A transfer function preset of the editor's list with its rendered preview.
    /// </summary>
    public class TransferFunctionViewModel : ITransferFunctionViewModel
    {
        public TransferFunctionViewModel(ITransferFunctionModel model, BitmapSource preview)
        {
            Model = model;
            Preview = preview;
        }

        public ITransferFunctionModel Model { get; }

        public BitmapSource Preview { get; }
    }
}
