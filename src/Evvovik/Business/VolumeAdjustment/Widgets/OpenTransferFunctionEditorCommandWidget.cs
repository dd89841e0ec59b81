/*
 * A command widget that opens the transfer function editor for a 3D volume frame. The editor
 * receives the frame itself, not the volume. If the editor succeeds, its bone value shift and
 * transfer function are written back onto that same frame. Cancellation and errors are ignored.
 * The command is available only when Context is an IMediaFrameVol3DModel that has a volume.
 */
namespace Evvovik.Business.VolumeAdjustment.Widgets
{
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
    using VelnoLin.Shell.Widgets.CommandWidgets;
    using VelnoLin.Shell.Widgets.Contracts;
    using VelnoLin.Tools.Callbacks;
    using VelnoLin.Tools.Extensions;

    using Evvovik.Sidexis.Business.Common.Contracts.Capabilities;
    using Evvovik.Sidexis.Business.Common.Contracts.Widgets;

    public class OpenTransferFunctionEditorCommandWidget : CommandWidgetModelBase<IMediaFrameModel>
    {
        private readonly ITransferFunctionEditorCapability _transferFunctionEditorCapability;

        public OpenTransferFunctionEditorCommandWidget(ITransferFunctionEditorCapability transferFunctionEditorCapability, WidgetCategoryModel category)
            : base(SidexisWidgetIds.OpenTransferFunctionEditor, category)
        {
            _transferFunctionEditorCapability = transferFunctionEditorCapability;
        }

        /// <summary>
        /// The as-cast gives null for any other kind of context, so CanExecuteCommand returns false
        /// for it.
        /// </summary>
        public IMediaFrameVol3DModel MediaFrameVol3DModel => Context as IMediaFrameVol3DModel;

        protected override bool CanExecuteCommand()
        {
            return MediaFrameVol3DModel != null && MediaFrameVol3DModel.Volume != null;
        }

        protected override void ExecuteCommand()
        {
            // Copied into a local so the callback updates the frame that was current when the
            // command ran, not whatever Context holds when the editor returns.
            var mediaFrameVol3DModel = MediaFrameVol3DModel;
            _transferFunctionEditorCapability.Execute(mediaFrameVol3DModel, new ProcessingToken<TransferFunctionEditorResult>
            {
                OnSuccess = result =>
                {
                    mediaFrameVol3DModel.InvokeOnInstanceIfNotNull(
                        i =>
                        {
                            // Both editor results are applied together in the same callback, bone
                            // value shift first and then the transfer function.
                            i.BoneValueShift = result.BoneValueShift;
                            i.TransferFunction = result.TransferFunction;
                        });
                },
                OnCancellation = () => { },
                OnError = ex => { }
            });
        }
    }
}
