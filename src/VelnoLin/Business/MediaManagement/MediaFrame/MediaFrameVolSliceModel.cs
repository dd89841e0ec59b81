/*
 * Models a volume slice frame whose focus point is a box region of interest. The constructor
 * passes a new BoxRoiFocusPoint to the base, and the FocusPoint property reads the base value back
 * as that interface. A change of ROI position or of volume replaces the focus point with the value
 * returned by its Change methods, stored through the setter. It takes six interaction kinds
 * itself, leaves the rest to the base, and registers a version 1 metadata map when the mapper
 * initializes.
 */
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Business.MediaManagement.MediaFrame.Base;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.Notifications.Dto.V1;
using VelnoLin.Data.Services.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.TypeMapping;
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;

namespace VelnoLin.Business.MediaManagement.MediaFrame
{
    /// <summary>
    /// Represents a VolSlice as <see cref="IMediaFrameModel"/>
    /// </summary>
    [MediaFrameDtoTypeKey("MediaFrameVolSliceModel")]
    public class MediaFrameVolSliceModel : MediaFrameVolSliceProjection, IMediaFrameVolSliceModel
    {
        public MediaFrameVolSliceModel(MediaFrameBaseDIArgs diArgs)
            : base(diArgs, new BoxRoiFocusPoint())
        {
        }

        #region RegionOfInterest

        /// <inheritdoc />
        public new IBoxRoiFocusPoint FocusPoint
        {
            // The as cast gives null instead of throwing when the base focus point is not an
            // IBoxRoiFocusPoint.
            get => base.FocusPoint as IBoxRoiFocusPoint;
            set
            {
                base.FocusPoint = value;
            }
        }

        /// <inheritdoc />
        public void SetRoiPosition(Point3D roiPosition)
        {
            // The changed focus point is stored back through the setter. A null FocusPoint throws
            // here.
            FocusPoint = FocusPoint.ChangeRoiPosition(roiPosition);
        }

        #endregion

        #region Methods

        /// <inheritdoc />
        public override bool CanHandleInteraction(IInteraction interaction)
        {
            // These six interaction types are accepted whatever the base would answer.
            if (interaction is AngleMeasurementInteraction ||
                interaction is DistanceMeasurementInteraction ||
                interaction is DensityMeasurementInteraction ||
                interaction is FreeLineDrawingInteraction ||
                interaction is GrayscaleInteraction ||
                interaction is FreeTextInteraction)
            {
                return true;
            }

            // Any other interaction type is decided by the base class.
            return base.CanHandleInteraction(interaction);
        }

        /// <inheritdoc />
        protected override void OnVolumeChanged(IVolumeModel oldVolume, IVolumeModel newVolume)
        {
            // A null new volume returns before the base handler runs, so the previous focus point
            // stays unchanged.
            if (newVolume == null)
            {
                return;
            }

            base.OnVolumeChanged(oldVolume, newVolume);

            // After the base handler, the region of interest is refit to the new volume's extent
            // and patient pose; a null FocusPoint throws here.
            FocusPoint = FocusPoint.ChangeRegionOfInterest(newVolume.Extent, newVolume.PatientPoseRelativeToDevice);
        }

        #endregion

        #region Mapping

        [MapperInitialization]
        private static void InitializeMapper()
        {
            DefineMapV1();
        }

        /// <summary>
        /// Defines V1 of the map between <see cref="MediaFrameVolSliceModel"/> and <see cref="P:MediaFrameBase.MetaDataMapper"/>.
        /// </summary>
        private static void DefineMapV1()
        {
            // The map is registered as version 1 under this type name string.
            MetaDataMapper.DefineMap<MediaFrameVolSliceModel>(1, "VelnoLin.Business.Model.MediaFrame.MediaFrameVolSliceModel", true);
        }

        #endregion
    }
}
