/*
 * Builds six views over one volume (two cephalometric projections, one 3D perspective and three
 * slice planes) and holds the head-tilt correction the user sets for them. Setting TiltCorrection
 * hands ApplyForFrames to CompareSetRaiseProperty, and ApplyForFrames pushes the pose to the slice
 * and perspective views and then to the ceph views. While IsAdjustmentInProgress is true,
 * UpdateCephValues skips the ceph views. Clearing the flag runs UpdateCephValues, so the ceph
 * views catch up once. IsModified compares the current pose with the one taken at construction.
 */
namespace Evvovik.Business.VolumeAdjustment
{
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
    using VelnoLin.Tools;
    using VelnoLin.Tools.Extensions.Debugging;
    using VelnoLin.Tools.Types;
    using Evvovik.Business.VolumeAdjustment.Contracts;
    using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;

    internal class TiltHeadModel : NotifyPropertyChangedBase, ITiltHeadModel
    {
        /// <summary>
        /// Always Pose3D.Neutral, and so it can differ from the starting pose in
        /// _startTiltCorrection.
        /// </summary>
        private readonly Pose3D _initialTiltCorrection;
        /// <summary>
        /// Snapshot of the pose at construction; IsModified compares against it.
        /// </summary>
        private readonly Pose3D _startTiltCorrection;
        private Pose3D _tiltCorrection;
        private bool _isAdjustmentInProgress;
        /// <summary>
        /// Starts true; this class only stores it and raises the change notification.
        /// </summary>
        private bool _isGridVisible = true;

        public TiltHeadModel(ISidexisMediaFrameFactory mediaFrameFactory, IVolumeModel volume)
        {
            CephApModel = mediaFrameFactory.CreatePlanarFrame(volume, MFTypes.PlanarCephFrontal);
            CephLateralModel = mediaFrameFactory.CreatePlanarFrame(volume, MFTypes.PlanarCephLateral);

            PerspectiveModel = mediaFrameFactory.CreatePerspective3DFrame(volume);
            AxialModel = mediaFrameFactory.CreatePlanarFrame(volume, MFTypes.PlanarSliceAxial);
            SagittalModel = mediaFrameFactory.CreatePlanarFrame(volume, MFTypes.PlanarSliceSagittal);
            CoronalModel = mediaFrameFactory.CreatePlanarFrame(volume, MFTypes.PlanarSliceCoronal);

            _initialTiltCorrection = Pose3D.Neutral;
            // The starting tilt is the axial view's default transformation, not Neutral. It is
            // written to the field directly, so ApplyForFrames does not run here and no view
            // receives it as a custom transformation.
            _tiltCorrection = AxialModel.DefaultVolumeViewTransformation;
            _startTiltCorrection = _tiltCorrection;

            if (!DesignTime.IsInDesignMode)
            {
                this.RegisterForDebug(string.Empty, true);
            }
        }

        public IMediaFrameVolSliceProjection CephApModel { get; private set; }
        
        public IMediaFrameVolSliceProjection CephLateralModel { get; private set; }

        public IMediaFrameVol3DModel PerspectiveModel { get; private set; }
        
        public IMediaFrameVolSliceProjection CoronalModel { get; private set; }
        
        public IMediaFrameVolSliceProjection SagittalModel { get; private set; }
        
        public IMediaFrameVolSliceProjection AxialModel { get; private set; }

        /// <summary>
        /// Describes the correction, which the user has selected to align the tooth perpendicular to the occlusion plane.
        /// </summary>
        public Pose3D TiltCorrection
        {
            get
            {
                return _tiltCorrection;
            }

            set
            {
                // ApplyForFrames is the action given with the new value, so a new pose reaches
                // every view through it.
                this.CompareSetRaiseProperty(
                    ref _tiltCorrection,
                    value,
                    ApplyForFrames,
                    () => TiltCorrection);
            }
        }

        /// <summary>
        /// Getter for the initial tilt correction.
        /// </summary>
        public Pose3D InitialTiltCorrection
        {
            get
            {
                return _initialTiltCorrection;
            }
        }

        /// <summary>
        /// Getter for the modified-flag, which compares TiltCorrection to the TiltCorrection at creation.
        /// </summary>
        public bool IsModified
        {
            get
            {
                // Uses object.Equals, so the result depends on how Pose3D defines equality. It is
                // false right after construction because both fields hold the same axial default.
                return !Equals(_startTiltCorrection, TiltCorrection);
            }
        }
        
        public bool IsAdjustmentInProgress
        {
            get
            {
                return _isAdjustmentInProgress;
            }

            set
            {
                // UpdateCephValues is the action tied to this flag. Setting it to true does
                // nothing to the views because of the early return. Setting it back to false
                // pushes the latest tilt to both ceph views.
                this.CompareSetRaiseProperty(
                    ref _isAdjustmentInProgress,
                    value,
                    UpdateCephValues,
                    () => IsAdjustmentInProgress);
            }
        }

        public bool IsGridVisible
        {
            get
            {
                return _isGridVisible;
            }

            set
            {
                this.CompareSetRaiseProperty(
                    ref _isGridVisible,
                    value,
                    () => IsGridVisible);
            }
        }

        public void UpdateCephValues()
        {
            // Example: with the flag true, three tilt changes update the axial, sagittal, coronal
            // and perspective views three times, but the ceph views keep their old pose until the
            // flag is set to false.
            if (IsAdjustmentInProgress)
                return;
            CephApModel.CustomVolumeViewTransformation = TiltCorrection;
            CephLateralModel.CustomVolumeViewTransformation = TiltCorrection;
        }

        private void ApplyForFrames()
        {
            AxialModel.CustomVolumeViewTransformation = TiltCorrection;
            SagittalModel.CustomVolumeViewTransformation = TiltCorrection;
            CoronalModel.CustomVolumeViewTransformation = TiltCorrection;
            PerspectiveModel.CustomVolumeViewTransformation = TiltCorrection;
            // Runs last, so the slice and perspective views already hold the new pose when the
            // ceph views are considered.
            UpdateCephValues();
        }
    }
}
