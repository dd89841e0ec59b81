using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.TransferFunction;
using Evvovik.Sidexis.Business.Common.Contracts.Capabilities;

namespace Evvovik.Business.TransferFunctionEditor.Contracts
{
    /// <summary>
    /// Model of the transfer function editor: the capability that opens the editor for a 3D frame, the preview frame
    /// and the presets it offers, and the confirm and cancel that close it.
    /// </summary>
    public interface ITransferFunctionEditorModel : ITransferFunctionEditorCapability
    {
        /// <summary>
        /// The editor's own preview frame; null while the editor is closed.
        /// </summary>
        IMediaFrameVol3DModel MediaFramePerspective3D { get; }

        IEnumerable<ITransferFunctionModel> TransferFunctionModels { get; }

        ITransferFunctionModel SelectedTransferFunctionModel { get; set; }

        void Confirm();

        void Cancel();
    }
}
