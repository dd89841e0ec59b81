/*
 * Registers the transfer function editor's services before module initialization: a 3D media frame
 * implementation behind its interface, and the editor model as the one instance behind the editor
 * capability, so every consumer shares one model and its session state.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.MediaFrame;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Business.TransferFunctionEditor.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Capabilities;

namespace Evvovik.Business.TransferfunctionEditor
{
    /// <summary>
    /// The <see cref="TransferfunctionModule"/> is the module for global transfer function editor model.
    /// </summary>
    [FenterixModule(ModuleName = "Business.TransferFunctionEditor")]
    public class TransferfunctionModule : FenterixModuleBase
    {
        /// <inheritdoc />
        public override void OnPreInitialization(IFenterixContainer container)
        {
            container.Register<IMediaFrameVol3DModel, MediaFrameVol3DModel>();
            // Singleton instance, so the session state and Id are shared by everyone resolving the
            // capability.
            container.RegisterSingletonInstance<ITransferFunctionEditorCapability, TransferFunctionEditorModel>();
        }
    }
}
