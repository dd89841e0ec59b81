using System;
using System.ComponentModel;
using System.Linq.Expressions;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Business.MediaManagement.MediaFrame.Base;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.TypeMapping;

namespace VelnoLin.Business.MediaManagement.MediaFrame
{
    /// <summary>
    /// A frame receiving volume slices and project it to a camera focused on the roi box
    /// </summary>
    [MediaFrameDtoTypeKey(nameof(MediaFrameVolThickSliceModel))]
    public sealed class MediaFrameVolThickSliceModel : VelnoLin.Business.MediaManagement.MediaFrame.Base.MediaFrameVolSliceProjection,
                                                       IMediaFrameVolThickSliceModel
    {
        #region Mapping

        /// <summary>
        /// Invoked through the MapperInitialization attribute so the map is registered before any
        /// instance is converted; each map version is defined in its own method.
        /// </summary>
        [MapperInitialization]
        private static void InitializeMapper()
        {
            DefineMapV1();
        }

        private static void DefineMapV1()
        {
            // Version 1 map keyed by the business model type name; ThicknessRange is listed before
            // Thickness, and the Thickness setter clamps against the current range.
            var builder = MetaDataMapper
                          .DefineMap<MediaFrameVolThickSliceModel>(1, "VelnoLin.Business.Model.MediaFrame.MediaFrameVolThickSliceModel", true)
                          .Prop(e => e.ThicknessRange)
                          .Prop(e => e.Thickness);
        }

        #endregion

        private double                       _thickness;
        private RangeWithDefault<double>     _thicknessRange;

        /// <summary>
        /// The slab starts empty; its thickness, in mm, may grow to any size (a new volume sets it
        /// to the volume's smallest extent).
        /// </summary>
        public MediaFrameVolThickSliceModel(MediaFrameBaseDIArgs diArgs)
            : base(diArgs, new BoxRoiFocusPoint())
        {
            ThicknessRange = RangeWithDefault.Of(0.0, double.MaxValue, 0.0);
        }

        /// <summary>
        /// Occurs when slices loading is cancellation requested.
        /// </summary>
        public event AsynchronousRenderingCancellationRequestedEventHandler AsynchronousRenderingCancellationRequestedEvent;

        /// <summary>
        /// Indicates whether this instance can handle the specified <see cref="IInteraction" />
        /// </summary>
        /// <param name="interaction">Interaction to evaluate</param>
        /// <returns>True, if this instance can handle the specified interaction</returns>
        public override bool CanHandleInteraction(IInteraction interaction)
        {
            // Interactions the base projection accepts come first; grayscale is the only kind this
            // frame adds.
            if (base.CanHandleInteraction(interaction))
            {
                return true;
            }
            return interaction is GrayscaleInteraction;
        }

        /// <summary>
        /// Narrows the base focus point to a box ROI; the getter yields null when the base holds
        /// any other focus point type.
        /// </summary>
        private IBoxRoiFocusPoint FocusPoint
        {
            get => base.FocusPoint as IBoxRoiFocusPoint;
            set => base.FocusPoint = value;
        }

        public double Thickness
        {
            get => _thickness;
            // Every write is clamped into ThicknessRange, so a value outside the range is stored
            // as the nearest bound.
            set => CompareSetRaiseProperty(ref _thickness, ThicknessRange.ClampValue(value), () => Thickness);
        }

        /// <summary>
        /// Truncates the thickness toward zero, e.g. a thickness of 12.7 gives 12 slices.
        /// </summary>
        public override uint SliceCount => (uint)Thickness;

        public RangeWithDefault<double> ThicknessRange
        {
            get => _thicknessRange;
            private set
            {
                CompareSetRaiseProperty(ref _thicknessRange, value, () => ThicknessRange);
                // Reassigning through the setter re-clamps the current thickness into the new
                // range.
                Thickness = Thickness;
            }
        }


        public override VolumeProjectionType ProjectionType => VolumeProjectionType.ThickSlice;

        /// <summary>
        /// In synchronous mode, will raise the function to cancel async rendering and rendering defer.
        /// </summary>
        public void CancelAsynchronousRendering()
        {
            RaiseAsynchronousRenderingCancellationRequest();
        }

        /// <summary>
        /// Raises the asynchronous rendering cancellation request event.
        /// </summary>
        public void RaiseAsynchronousRenderingCancellationRequest()
        {
            // Copied to a local so a handler removed by another thread between the null check and
            // the call is not a problem.
            var handler = AsynchronousRenderingCancellationRequestedEvent;
            handler?.Invoke(this);
        }

        protected override void OnMediaRootChanged(IMediaBaseModel old, IMediaBaseModel newValue)
        {
            base.OnMediaRootChanged(old, newValue);
            // Without a media root or a volume there is no extent to size the slab from, so the
            // thickness is left unchanged.
            if (MediaRoot == null)
            {
                return;
            }

            if (Volume == null)
            {
                return;
            }

            Logger.Debug($"Entering OnMediaRootChanged: Media Type is {MediaRoot.MediaDescriptor.Category.ToString()}");
            // The smallest physical extent of the volume, e.g. 400 voxels of 0.2 on the smallest
            // axis gives 80; the setter then clamps it into ThicknessRange.
            Thickness = Math.Min(Volume.VoxelCountX*Volume.VoxelSizeX,
                                 Math.Min(Volume.VoxelCountY*Volume.VoxelSizeY, Volume.VoxelCountZ*Volume.VoxelSizeZ));
            // Computed from the raw extent, not from the clamped Thickness, so it can differ from
            // it when the range cuts the value.
            SliceCount = (uint)Math.Min(Volume.VoxelCountX * Volume.VoxelSizeX,
                                        Math.Min(Volume.VoxelCountY * Volume.VoxelSizeY, Volume.VoxelCountZ * Volume.VoxelSizeZ));
        }

        protected override void OnVolumeChanged(IVolumeModel oldVolume, IVolumeModel newVolume)
        {
            // A null volume leaves the base and the focus point untouched.
            if (newVolume != null)
            {
                base.OnVolumeChanged(oldVolume, newVolume);
                // Moves the box ROI to the new volume's extent and patient pose.
                FocusPoint = FocusPoint.ChangeRegionOfInterest(newVolume.Extent, newVolume.PatientPoseRelativeToDevice);
            }
        }

        public override void OnClosing()
        {
            // Every subscriber is detached before the base closes, so handlers are no longer
            // invoked once the frame closes.
            var handler = AsynchronousRenderingCancellationRequestedEvent;
            if (handler != null)
            {
                Delegate[] invocationList = handler.GetInvocationList();
                if (invocationList != null)
                {
                    foreach (Delegate d in invocationList)
                    {
                        // Removal goes through the event accessor one delegate at a time; the list
                        // was copied first, so the loop is unaffected by the removals.
                        AsynchronousRenderingCancellationRequestedEvent -= (AsynchronousRenderingCancellationRequestedEventHandler)d;
                    }
                }
            }
            base.OnClosing();
        }

        #region Delegates

        /// <summary>
        /// Represents the method that will handle asynchronous rendering cancellation event.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        public delegate void AsynchronousRenderingCancellationRequestedEventHandler(object sender);

        #endregion
    }
}
