using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Tools.Types;

namespace Evvovik.Sidexis.Business.Common.Contracts.Capabilities
{
    /// <summary>
    /// Opens the transfer function editor for a 3D frame; the result carries the bone value shift and the transfer
    /// function that the user confirmed.
    /// </summary>
    public interface ITransferFunctionEditorCapability : ICapability<IMediaFrameVol3DModel, TransferFunctionEditorResult>
    {
    }
}
