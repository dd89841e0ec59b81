using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement.Contracts.TransferFunction;

namespace Evvovik.Presentation.TransferFunctionEditor.Contracts
{
    /// <summary>
    /// A transfer function preset as the editor lists it: the preset and the volume rendered with it.
    /// </summary>
    public interface ITransferFunctionViewModel
    {
        ITransferFunctionModel Model { get; }

        BitmapSource Preview { get; }
    }
}
