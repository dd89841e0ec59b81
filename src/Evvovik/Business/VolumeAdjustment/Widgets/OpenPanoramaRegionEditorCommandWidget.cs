/*
 * A command widget that opens the panorama region editor for the volume behind a projection frame.
 * It is offered only for frames that are IMediaFrameVolProjection, and it can run only when that
 * frame has a volume. If the editor succeeds, the new panorama curve and patient pose are written
 * onto the volume and the volume is updated. Cancellation and errors from the editor are ignored.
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

    public class OpenPanoramaRegionEditorCommandWidget : CommandWidgetModelBase<IMediaFrameModel>
    {
        private readonly IPanoramaRegionEditorCapability _panoramaRegionEditorCapability;

        public OpenPanoramaRegionEditorCommandWidget(IPanoramaRegionEditorCapability panoramaRegionEditorCapability, WidgetCategoryModel category)
            : base(SidexisWidgetIds.OpenPanoramaRegionEditor, category)
        {
            _panoramaRegionEditorCapability = panoramaRegionEditorCapability;
        }

        public override bool IsReadyForContext(IMediaFrameModel context)
        {
            return base.IsReadyForContext(context)
                && context is IMediaFrameVolProjection;
        }

        protected override bool CanExecuteCommand()
        {
            // Adds a check that IsReadyForContext lacks: the frame must already carry a volume.
            return Context is IMediaFrameVolProjection &&
                   ((IMediaFrameVolProjection)Context).Volume != null;
        }

        protected override void ExecuteCommand()
        {
            var mediaFrameVol3DModel = (IMediaFrameVolProjection)Context;
            // Captures the volume once, so the success callback writes to the volume the editor
            // was opened with, even if Context changes later.
            var volume = mediaFrameVol3DModel.Volume;

            _panoramaRegionEditorCapability.Execute(volume, new ProcessingToken<PanoramaRegionEditorResult>
            {
                OnSuccess = result =>
                {
                    volume.PanoramaCurve = result.PanRegion;
                    volume.PatientPoseRelativeToDevice = result.PatientPose;
                    // Update runs only after both the curve and the pose have been assigned.
                    volume.Update();
                },
                OnCancellation = () => { },
                OnError = ex => { }
            });
        }
    }
}
