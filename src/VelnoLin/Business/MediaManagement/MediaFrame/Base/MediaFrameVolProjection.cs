/*
 * Abstract media frame that takes its volume model from the media root and keeps the focus point
 * in line with the transformation the volume is viewed through. A media root change, handled under
 * the shared Lock, casts the root to IVolumeModel and assigns Volume. The Volume setter validates
 * and swaps the model under the lock, then moves the property-change subscriptions, calls the
 * OnVolumeChanged hook, updates the camera and raises the notification. The effective view
 * transformation is the custom pose if one is set, otherwise the volume's patient pose, otherwise
 * Pose3D.Neutral. Acceptance and memory-cost checks rely on the same cast.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.TypeMapping;
using System.Windows.Media.Media3D;

namespace VelnoLin.Business.MediaManagement.MediaFrame.Base
{
    /// <summary>
    /// Derived frames supply ProjectionType; all volume state lives here and is guarded by the base
    /// class Lock.
    /// </summary>
    public abstract class MediaFrameVolProjection :
        MediaFrameBase,
        IMediaFrameVolProjection
    {
        /// <summary>
        /// Read and written only inside Lock; the public Volume property is the single way to
        /// change it.
        /// </summary>
        private IVolumeModel _volumeModel;
        /// <summary>
        /// Null means no custom view, so EffectiveVolumeViewTransformation falls back to the
        /// volume's patient pose.
        /// </summary>
        private Pose3D _customVolumeViewTransformation;

        /// <summary>
        /// Holds the subscriptions to the current volume; the Volume setter detaches them from the
        /// old model and attaches them to the new one.
        /// </summary>
        protected readonly INotifyPropertyChangedListener _propertyChangedListener;
  
        public abstract VolumeProjectionType ProjectionType { get; }

        internal MediaFrameVolProjection(MediaFrameBaseDIArgs diArgs, IFenterixFocusPoint initialFocusPoint)
            : base(diArgs, initialFocusPoint)
        {
            _propertyChangedListener = new NotifyPropertyChangedListener();
            CopyMapper.DefineMap<MediaFrameVolProjection>()
                .Prop(mediaFrameProjection => mediaFrameProjection.Volume, null);
            // The length unit starts as one MESO unit, a factor of 1 over OriginalLengthUnit.
            OriginalLengthUnit = LogicalUnit.MESO;
            LengthUnit =
                new LengthUnit(
                    1,
                    OriginalLengthUnit);

        }
        
        #region  IMediaFrame3D

        #region Public Properties

        public IVolumeModel Volume
        {
            get
            {
                IVolumeModel result;
                var lockTaken = false;
                try
                {
                    // Monitor.Enter with a ref flag sets lockTaken only once the lock is held, so
                    // the finally block releases only a lock it owns.
                    Monitor.Enter(Lock, ref lockTaken);
                    result = _volumeModel;
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(Lock);
                    }
                }
                return result;
            }

            private set
            {
                // The old model is captured so its subscriptions can be detached and it can be
                // passed to OnVolumeChanged.
                var oldVolume = _volumeModel;
                bool lockTaken = false;

                try
                {
                    Monitor.Enter(Lock, ref lockTaken);
                    // Interface == compares references, so assigning the same instance returns
                    // early with no detach, camera update or notification.
                    if (_volumeModel == value)
                    {
                        return;
                    }

                    // Null clears the volume and skips validation; a non-null model that fails
                    // AssertValidVolume leaves the old volume in place.
                    if (null != value)
                    {
                        AssertValidVolume(value);
                    }

                    _volumeModel = value;
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(Lock);
                    }
                }

                // Raise notify-property-changed outside the lock.
                if (null != oldVolume)
                {
                    // Detaching first stops a replaced volume from still triggering this frame's
                    // handlers.
                    _propertyChangedListener.Detach(oldVolume);
                }

                if (null != _volumeModel)
                {
                    _propertyChangedListener.Attach(
                        _volumeModel,
                        volume => volume.PanoramaCurve,
                        OnPanoramaRegionChanged);

                    // The patient pose feeds DefaultVolumeViewTransformation, so a pose change
                    // must refresh the focus point.
                    _propertyChangedListener.Attach(
                        _volumeModel,
                        volume => volume.PatientPoseRelativeToDevice,
                        OnPatientPoseChanged);
                }

                // Derived frames see the new volume before the camera is recomputed and listeners
                // are told of the change.
                OnVolumeChanged(oldVolume, _volumeModel);
                
                UpdateCameraInternal();
                RaisePropertyChanged(nameof(Volume));
            }
        }

        #endregion Public Properties

        // IMediaFrame3D
        #endregion IMediaFrame3D

        #region MediaFrameBase
        
        protected override Rect3D Extent
        {
            get
            {
                // An empty Rect3D is returned when there is no volume or when reading its extent
                // throws.
                var result = default(Rect3D);

                if (null != Volume)
                {
                    try
                    {
                        result = Volume.Extent;
                    }
                    catch (Exception)
                    {
                        result = default(Rect3D);
                    }
                }

                return result;
            }
        }
        public override bool Accepts(IMediaBaseModel media)
        {
            bool lockTaken = false;
            bool result;

            try
            {
                Monitor.Enter(Lock, ref lockTaken);
                // AcceptsInternal only casts; the lock keeps this call from running while the
                // frame is changing its media root.
                result = AcceptsInternal(media);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(Lock);
            }

            return result;
        }

        public Pose3D CustomVolumeViewTransformation
        {
            get => _customVolumeViewTransformation;
            set
            {
                // Only the same instance is skipped; an equal but distinct Pose3D still counts as
                // a change and raises both notifications.
                if (ReferenceEquals(_customVolumeViewTransformation, value))
                    return;
                _customVolumeViewTransformation = value;
                // The focus point follows the transformation the volume is now viewed through.
                if (null != Volume)
                {
                    // Without a volume the focus point is left alone; it is aligned later by the
                    // patient-pose handler or OnRestoreCompleted.
                    FocusPoint = FocusPoint.ChangeViewTransformation(EffectiveVolumeViewTransformation);
                }
                RaisePropertyChanged(nameof(CustomVolumeViewTransformation));
                RaisePropertyChanged(nameof(EffectiveVolumeViewTransformation));
            }
        }

        /// <summary>
        /// Example: with no volume loaded this is Pose3D.Neutral; once a volume is set it is that
        /// volume's PatientPoseRelativeToDevice.
        /// </summary>
        public Pose3D DefaultVolumeViewTransformation => Volume?.PatientPoseRelativeToDevice ?? Pose3D.Neutral;

        public Pose3D EffectiveVolumeViewTransformation => CustomVolumeViewTransformation ?? DefaultVolumeViewTransformation;

        /// <summary>
        /// Summary containers are judged only by type, with no lock and no check on their contents.
        /// </summary>
        public override bool Accepts(IMediaSummaryContainer mediaSummaryContainer)
        {
            return (mediaSummaryContainer is IVolumeContainer);
        }

        public override IEnumerable<MemCostToken> CalcSetMediaRootMemCost(IMediaBaseModel media)
        {
            // Non-volume roots report no memory cost, as an empty sequence rather than null.
            return AcceptsInternal(media)
                ? RetrieveVolumeFromMediaRoot(media).CalcLoadMemCost()
                : Enumerable.Empty<MemCostToken>();
        }

        public override void OnRestoreCompleted()
        {
            base.OnRestoreCompleted();

            // After a restore, the custom transformation and volume may both have changed, so the
            // focus point is re-derived from the effective transformation.
            if (null != Volume)
            {
                FocusPoint = FocusPoint.ChangeViewTransformation(EffectiveVolumeViewTransformation);
            }
        }
        
        protected override void OnMediaRootChanged(IMediaBaseModel old, IMediaBaseModel newValue)
        {
            bool lockTaken = false;
            try
            {
                // Monitor is reentrant, so the Volume setter's own Enter on the same Lock succeeds
                // while this lock is held.
                Monitor.Enter(Lock, ref lockTaken);
                // The base class updates MediaRoot first; the volume is then derived from that new
                // root.
                base.OnMediaRootChanged(old, newValue);

                if (MediaRoot == null)
                {
                    Volume = null;
                }
                else
                {
                    Logger?.Debug("Entering OnMediaRootChanged: Media Type is " + MediaRoot?.MediaDescriptor?.Category.ToString());
                    try
                    {
                        // A root that is not a volume yields null here; exceptions come from the
                        // setter, for example a failing validation assertion.
                        Volume = RetrieveVolumeFromMediaRoot(MediaRoot);
                    }
                    catch (Exception ex)
                    {
                        // Clearing the volume leaves the frame with no half-loaded model before
                        // the error is logged.
                        Volume = null;
                        Logger?.Error("Could not load media " + MediaRoot?.ToString() + " GUID: " + MediaRoot?.Guid.ToString() +
                                      ", Type: " + MediaRoot?.MediaDescriptor?.Category.ToString());
                        // The original exception is wrapped into an FenterixReadException that names
                        // the media category and GUID.
                        ex.WrapToFenterixException(
                            new FenterixReadException($"Problem reading model data for category {MediaRoot?.MediaDescriptor?.Category} with GUID {MediaRoot?.Guid}"));
                    }
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(Lock);
            }
        }
        

        /// <summary>
        /// Called when the volume's PanoramaCurve changes; derived frames override it to react.
        /// </summary>
        protected virtual void OnPanoramaRegionChanged()
        {
            // Do nothing in the base class.
        }

        protected virtual void OnPatientPoseChanged()
        {
            // The default transformation tracks the patient pose, so the focus point is recomputed
            // whenever that pose changes.
            FocusPoint = FocusPoint.ChangeViewTransformation(EffectiveVolumeViewTransformation);
        }

        /// <summary>
        /// Runs outside the setter's own lock section, after subscriptions are updated and before
        /// UpdateCameraInternal.
        /// </summary>
        protected virtual void OnVolumeChanged(IVolumeModel oldVolume,
            IVolumeModel newVolume)
        {
            // Do nothing by default.
        }

        #endregion MediaFrameBase

        #region Protected Methods

        protected IVolumeModel RetrieveVolumeFromMediaRoot(IMediaBaseModel root)
        {
            // A plain cast: any root that does not implement IVolumeModel gives null, and a null
            // root gives null.
            return root as IVolumeModel;
        }

        #endregion Protected Methods

        
        [MapperInitialization]
        private static void InitializeMapper()
        {
            // Version 1 is the only metadata map defined for this type.
            DefineMapV1();
        }

        private bool AcceptsInternal(IMediaBaseModel media)
        {
            // A media root is acceptable exactly when it is itself a volume model.
            return (null != RetrieveVolumeFromMediaRoot(media));
        }

        private void AssertValidVolume(IVolumeModel volume)
        {
            // All dimensions, voxel sizes, chunk count and bit depths must be positive.
            VelnoLin.Infrastructure.Core.Assertions.Assertion.IsTrue(volume.VoxelCountX > 0, "Volume VoxelCountX must be > 0.");
            VelnoLin.Infrastructure.Core.Assertions.Assertion.IsTrue(volume.VoxelCountY > 0, "Volume VoxelCountY must be > 0.");
            VelnoLin.Infrastructure.Core.Assertions.Assertion.IsTrue(volume.VoxelCountZ > 0, "Volume VoxelCountZ must be > 0.");
            VelnoLin.Infrastructure.Core.Assertions.Assertion.IsTrue(volume.VoxelSizeX > 0, "Volume VoxelSizeX must be > 0.");
            VelnoLin.Infrastructure.Core.Assertions.Assertion.IsTrue(volume.VoxelSizeY > 0, "Volume VoxelSizeY must be > 0.");
            VelnoLin.Infrastructure.Core.Assertions.Assertion.IsTrue(volume.VoxelSizeZ > 0, "Volume VoxelSizeZ must be > 0.");
            VelnoLin.Infrastructure.Core.Assertions.Assertion.IsTrue(volume.ChunkCount > 0, "Volume ChunkCount must be > 0.");
            VelnoLin.Infrastructure.Core.Assertions.Assertion.IsTrue(volume.BitsPerVoxel > 0, "Volume BitsPerVoxel must be > 0.");
            VelnoLin.Infrastructure.Core.Assertions.Assertion.IsTrue(volume.DataBitsPerVoxel > 0, "Volume DataBitsPerVoxel must be > 0.");
            // Example: BitsPerVoxel 12 with DataBitsPerVoxel 12 passes; DataBitsPerVoxel 16 would
            // fail.
            VelnoLin.Infrastructure.Core.Assertions.Assertion.IsTrue(volume.BitsPerVoxel >= volume.DataBitsPerVoxel, "Volume BitsPerVoxel must be >= Volume DataBitsPerVoxel.");
            // Example: BitsPerVoxel 12 needs BytesPerVoxel of at least 2, since 2 * 8 = 16 >= 12
            // while 1 * 8 = 8 fails.
            VelnoLin.Infrastructure.Core.Assertions.Assertion.IsTrue(volume.BytesPerVoxel * 8 >= volume.BitsPerVoxel, "Volume BytesPerVoxel * 8 must be >= Volume BitsPerVoxel.");
            // The bone reference value from the effective grayscale adjustment must also be
            // positive.
            VelnoLin.Infrastructure.Core.Assertions.Assertion.IsTrue(volume.EffectiveGrayscaleAdjustment.BoneReferenceValue > 0, "Volume BoneReferenceValue must be > 0.");
        }


        private static void DefineMapV1()
        {
            // Registers metadata map version 1 for this type under the given fully qualified type
            // name.
            MetaDataMapper
                .DefineMap<MediaFrameVolProjection>(1, "VelnoLin.Business.Model.MediaFrame.Base.MediaFrameVolProjection", true);
        }
    }
}
