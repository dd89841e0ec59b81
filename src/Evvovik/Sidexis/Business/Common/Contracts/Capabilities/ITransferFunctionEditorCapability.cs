using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Tools.Types;

namespace Evvovik.Sidexis.Business.Common.Contracts.Capabilities
{
    /// <summary>
    /// Opens the transfer function editor for a 3D frame; the chosen transfer function comes back through the token.
    /// </summary>
    public interface ITransferFunctionEditorCapability : ICapability<IMediaFrameVol3DModel, TransferFunctionEditorResult>
    {
    }
}
