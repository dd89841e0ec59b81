using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Services.LockingService.Contracts.Client;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Api.Planning.V3.MediaModelTypes;
using Evvovik.Api.Planning.V3.Runtime.Workspace;
using System;
using System.Linq;
using System.Windows.Media.Media3D;


namespace Evvovik.Api.Planning.V3.Internal.MediaManagement
{
    /// <summary>
    /// Reads and writes the panoramic curve and patient pose of a loaded volume. While a write
    /// runs, IsSetInProgress is true, so observers can tell their own changes from outside ones.
    /// </summary>
    internal class VolumeInfoSyncService : IVolumeInfoSyncService
    {
        private readonly IMediaManager          _mediaManager;
        private readonly IUIDispatcherContext   _uiDispatcherContext;
        private readonly ILockManager           _lockManager;

        internal bool IsSetInProgress { get; private set; }



        public VolumeInfoSyncService
        (
            IMediaManager             mediaManager,
            IUIDispatcherContext      uiDispatcherContext,
            ILockManager              lockManager
        )
        {
            _mediaManager             = mediaManager;
            _uiDispatcherContext      = uiDispatcherContext;
            _lockManager              = lockManager;
        }



        /// <summary>
        /// The volume must already be loaded, or ToVolumeModel throws. Disposing the returned
        /// observer stops the callbacks.
        /// </summary>
        public IDisposable AttachChangeHandler(VolumeMediaData source, Action<VolumeInfoSyncDataComplete> dataChangedCallback)
        {
            Assertion.NotNull(source,              () => source);
            Assertion.NotNull(dataChangedCallback, () => dataChangedCallback);

            return new VolumeInfoSyncObserver(_uiDispatcherContext, ToVolumeModel(source), dataChangedCallback, this);
        }

        public VolumeInfoSyncDataComplete GetData(VolumeMediaData source)
        {
            Assertion.NotNull(source, () => source);

            return GetData(ToVolumeModel(source));
        }

        internal static VolumeInfoSyncDataComplete GetData(IVolumeModel volumeModel)
        {
            Assertion.NotNull(volumeModel, () => volumeModel);

            // Control points are copied into new Point3D values; only roll, pitch and yaw of the
            // pose are exposed.
            return new VolumeInfoSyncDataComplete
            (
                volumeModel.PanoramaCurve.Spline.ControlPoints.Select(it => new System.Windows.Media.Media3D.Point3D(it.X, it.Y, it.Z)).ToList(),
                volumeModel.PanoramaCurve.Thickness,
                volumeModel.PanoramaCurve.Spline.RotationZ,
                volumeModel.PanoramaCurve.Spline.TranslationXY,
                new MediaModelTypes.Pose3D(volumeModel.PatientPoseRelativeToDevice.Roll, volumeModel.PatientPoseRelativeToDevice.Pitch, volumeModel.PatientPoseRelativeToDevice.Yaw)
            );  
        }

        public void SetData(VolumeInfoSyncData dataToSet, VolumeMediaData target)
        {
            // Runs under the volume's lock so the writes below and the Update call are not
            // interleaved with other lock holders.
            _lockManager.InvokeInSafeLock(target.Info.Guid, () =>
            {
                IsSetInProgress = true;

                try
                {
                    var targetVolumeModel     = ToVolumeModel(target);

                    var hasPanData            = dataToSet.HasPanData();
                    var hasPatientPoseData    = dataToSet.HasPatientPoseData();

                    if (hasPanData)
                    {
                        // Only values that are given replace the current ones. For example, a new
                        // thickness with null control points keeps the old spline points. Up,
                        // height and ROI offset are always kept.
                        targetVolumeModel.PanoramaCurve = new PanoramaRegion
                        (
                            targetVolumeModel.PanoramaCurve.Up,
                            dataToSet.PanoramaCurveThickness ?? targetVolumeModel.PanoramaCurve.Thickness,
                            targetVolumeModel.PanoramaCurve.Height,
                            new FenterixSpline
                            (
                                dataToSet.PanoramaCurveControlPoints ?? targetVolumeModel.PanoramaCurve.Spline.ControlPoints,
                                dataToSet.PanoramaCurveRotationZ     ?? targetVolumeModel.PanoramaCurve.Spline.RotationZ,
                                dataToSet.PanoramaCurveTranslationXy ?? targetVolumeModel.PanoramaCurve.Spline.TranslationXY
                            ),
                            targetVolumeModel.PanoramaCurve.SplineRoiOffset
                        );
                    }

                    if (hasPatientPoseData)
                    {
                        var         fenterixVolumeModel = target.FenterixVolumeModel;
                        // Only the rotation is replaced; the original X, Y and Z translation is
                        // carried over.
                        VelnoLin.Tools.Types.Pose3D orgPatientPose = fenterixVolumeModel.PatientPoseRelativeToDevice;

                        fenterixVolumeModel.PatientPoseRelativeToDevice = new VelnoLin.Tools.Types.Pose3D
                        (
                            dataToSet.PatientPose.Roll,
                            dataToSet.PatientPose.Pitch,
                            dataToSet.PatientPose.Yaw,
                            orgPatientPose.X,
                            orgPatientPose.Y,
                            orgPatientPose.Z
                        );
                    }

                    // Update runs once, only when something changed, so listeners get one
                    // notification per call.
                    if (hasPanData || hasPatientPoseData)
                    {
                        targetVolumeModel.Update();
                    }
                }
                finally
                {
                    // Reset in finally so a throwing write does not leave the flag set.
                    IsSetInProgress = false;
                }
            });
            
        }


        private IVolumeModel ToVolumeModel(VolumeMediaData source)
        {
            var volumeModel = _mediaManager.GetMediaModel<IVolumeModel>(source.Info.Guid);

            // A model that exists but is not loaded is treated the same as a missing one.
            if (volumeModel == null || !volumeModel.IsLoaded)
            {
                throw new Exception($"Volume with GUID {source.Info.Guid} not found or not loaded.");
            }

            return volumeModel;
        }

    }
}
