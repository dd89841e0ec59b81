using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Presentation.TransferFunctionEditor.Contracts;

namespace Evvovik.Presentation.Transferfunction
{
    /// <summary>
    /// Registers the view and the view model that the transfer function editor model shows through the layout manager.
    /// </summary>
    [FenterixModule(ModuleName = "Presentation.TransferFunctionEditor")]
    public class TransferFunctionEditorPresentationModule : FenterixModuleBase
    {
        public override void OnPreInitialization(IFenterixContainer container)
        {
            container.Register<ITransferFunctionEditorViewModel, TransferFunctionEditorViewModel>();
            container.Register<ITransferFunctionEditorView, TransferFunctionEditorView>();
        }
    }
}
