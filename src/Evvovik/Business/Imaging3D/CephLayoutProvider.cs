/*
 * Builds a four-frame Ceph layout (3D perspective, axial slice, ceph projection and slice) from a
 * volume, using the frame factory from the base class. The constructor accepts only Coronal or
 * Sagittal for each orientation and fixes the layout mode from the ceph orientation. Create fills
 * the four frame properties and adds position-guide annotations. On a FenterixBaseException it
 * clears all four properties and rethrows. Restore refills the same properties from an existing
 * list in the order CollectMediaFrames produces: 3D, axial, ceph, slice. CanCreate and
 * CalcCreateMemCost query the factory for the same four frame kinds.
 */
using Evvovik.Business.Imaging3D.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Tools.Extensions.Media;

namespace Evvovik.Business.Imaging3D
{
    internal class CephLayoutProvider : LayoutProviderBase, IImaging3DLayoutProvider<ICephLayout>, ICephLayout
    {
        private readonly OrientedRectangle _cephOrientation;
        private readonly OrientedRectangle _sliceOrientation;

        public CephLayoutProvider(ISidexisMediaFrameFactory frameFactory, ILoggerService loggerService, OrientedRectangle cephOrientation, OrientedRectangle sliceOrientation)
            : base(frameFactory, loggerService)
        {
            // Both orientations are checked before any field is set, so an invalid argument leaves
            // no half-built object.
            ThrowsAnExceptionIfWrongOrientationRectangle(cephOrientation);
            ThrowsAnExceptionIfWrongOrientationRectangle(sliceOrientation);

            _cephOrientation = cephOrientation;
            _sliceOrientation = sliceOrientation;

            // Validation above leaves only Coronal or Sagittal, so anything that is not Coronal
            // here is Sagittal and maps to CephLateral. CephOrientation reads _cephOrientation, so
            // this must run after the assignment.
            Modus = IsApPa(CephOrientation)
                        ? Imaging3DLayoutModus.CephApPa
                        : Imaging3DLayoutModus.CephLateral;
        }

        #region IImaging3DLayoutProvider

        public Imaging3DLayoutModus Modus { get; }

        public double MinWidth => SharedProperties.MinMediaFrameWidth;

        public double MinHeight => SharedProperties.MinMediaFrameHeight;

        /// <summary>
        /// Each read builds a new list from the current properties. Before Create or Restore has
        /// run, it holds four null entries.
        /// </summary>
        public IEnumerable<IMediaFrameModel> MediaFrames => CollectMediaFrames();

        #endregion

        #region ICephLayout

        public IMediaFrameVol3DModel Perspective3DVolume { get; private set; }

        public IMediaFrameVolSliceProjection AxialSliceVolume { get; private set; }

        public IMediaFrameVolSliceProjection CephVolume { get; private set; }

        public IMediaFrameVolSliceProjection SliceVolume { get; private set; }

        /// <summary>
        /// The provider itself is the layout, since it implements ICephLayout.
        /// </summary>
        public ICephLayout Layout => this;

        public OrientedRectangle CephOrientation => _cephOrientation;

        public OrientedRectangle SliceOrientation => _sliceOrientation;

        #endregion

        #region Public Operations

        /// <summary>
        /// Creating Mediaframes based on the given volume.
        /// </summary>
        /// <param name="volume">base frame volume</param>
        /// <returns>list of 4 IMediaFrames</returns>
        public IEnumerable<IMediaFrameModel> Create(IVolumeModel volume)
        {
            try
            {
                // Only FenterixBaseException triggers the reset in the catch block below.
                Perspective3DVolume = _frameFactory.CreatePerspective3DFrame(volume);
                AxialSliceVolume = _frameFactory.CreatePlanarFrame(volume, MFTypes.PlanarSliceAxial);
               
                // A Coronal ceph orientation gives the frontal ceph frame, and Sagittal gives the
                // lateral one. The cast gives both branches of the conditional the common
                // MFTypePlanar type.
                var cephFrameType = CephOrientation.Equals(OrientedRectangle.Coronal)
                    ? (MFTypePlanar)MFTypes.PlanarCephFrontal
                    : MFTypes.PlanarCephLateral;

                CephVolume = _frameFactory.CreatePlanarFrame(volume, cephFrameType);

                // The slice type is chosen independently of the ceph type. For example, a Sagittal
                // ceph with a Coronal slice yields a lateral ceph frame and a coronal slice frame.
                var sliceFrameType = SliceOrientation.Equals(OrientedRectangle.Coronal)
                    ? (MFTypePlanar)MFTypes.PlanarSliceCoronal
                    : MFTypes.PlanarSliceSagittal;

                SliceVolume = _frameFactory.CreatePlanarFrame(volume, sliceFrameType);

                // Init CrossLines by default
                TryAddAnnotation(AxialSliceVolume, new FocusPointAnnotationModel(isHorizontalAxisInteractionEnabled: false,
                    isVerticalAxisInteractionEnabled: false, isFocusPointDeactivated: false,
                    focusPointLineCenterOffset: 10d,
                    focusPointInteractionLineMaxLength: 40d));

                // The slice frame gets the same crossline settings as the axial frame. The ceph
                // frame gets no focus point annotation.
                TryAddAnnotation(SliceVolume, new FocusPointAnnotationModel(isHorizontalAxisInteractionEnabled: false,
                    isVerticalAxisInteractionEnabled: false, isFocusPointDeactivated: false,
                    focusPointLineCenterOffset: 10d,
                    focusPointInteractionLineMaxLength: 40d));

                // The rectangles are built from the axial and slice frames, so these calls must
                // come after both frames are created.
                TryAddAnnotation(Perspective3DVolume, CreateRectangleAnnotationModel(AxialSliceVolume, RectangleAnnotationAppearance.YellowAndDashed));
                TryAddAnnotation(Perspective3DVolume, CreateRectangleAnnotationModel(SliceVolume, RectangleAnnotationAppearance.YellowAndDashed));
            }
            catch (FenterixBaseException)
            {
                // Make sure to reset the layout configuration in a save state
                Perspective3DVolume = null;
                AxialSliceVolume = null;
                CephVolume = null;
                SliceVolume = null;

                // Rethrowing with a bare throw keeps the original exception and stack after the
                // properties are reset.
                throw;
            }

            // Returns the frames in the order Restore reads them back.
            return CollectMediaFrames();
        }

        /// <summary>
        /// Checks if given container can create all needed mediaframes.
        /// </summary>
        /// <param name="volumeContainer">media summary container</param>
        /// <returns>true if all frames can be created otherwise false</returns>
        public bool CanCreate(IVolumeContainer volumeContainer)
        {
            // Checks the generic PlanarCeph and PlanarSlice kinds rather than the
            // orientation-specific types Create uses. The && chain stops at the first frame kind
            // that cannot be created.
            return _frameFactory.CanCreateFrame(volumeContainer, MFTypes.Perspective3D) &&
                   _frameFactory.CanCreateFrame(volumeContainer, MFTypes.PlanarSliceAxial) &&
                   _frameFactory.CanCreateFrame(volumeContainer, MFTypes.PlanarCeph) &&
                   _frameFactory.CanCreateFrame(volumeContainer, MFTypes.PlanarSlice);
        }

        /// <summary>
        /// Return list of memory cost which are neccessary to create four mediaframes,
        /// </summary>
        /// <param name="volume">base frame volume</param>
        /// <returns>list of memory cost</returns>
        public IEnumerable<MemCostToken> CalcCreateMemCost(IVolumeModel volume)
        {
            // All four factory calls run immediately, because their results are arguments to
            // Concat. Only the enumeration of the combined tokens is deferred.
            return
                _frameFactory.CalcMemCostCreateFrame(volume, MFTypes.Perspective3D)
                    .Concat(_frameFactory.CalcMemCostCreateFrame(volume, MFTypes.PlanarSliceAxial))
                        .Concat(_frameFactory.CalcMemCostCreateFrame(volume, MFTypes.PlanarCeph))
                            .Concat(_frameFactory.CalcMemCostCreateFrame(volume, MFTypes.PlanarSlice));
        }

        /// <summary>
        /// Takes the frames in the order of the frame list: 3D, axial, ceph, slice, as the MPR layout does.
        /// </summary>
        public void Restore(IEnumerable<IMediaFrameModel> mediaFrameModels)
        {
            // An existing IList is reused so the sequence is not enumerated twice. A list with
            // fewer than four items makes ElementAt throw, and a frame of the wrong interface
            // makes the cast throw.
            var frames = mediaFrameModels as IList<IMediaFrameModel> ?? mediaFrameModels.ToList();
            Perspective3DVolume = (IMediaFrameVol3DModel)frames.ElementAt(0);
            AxialSliceVolume = (IMediaFrameVolSliceProjection)frames.ElementAt(1);
            CephVolume = (IMediaFrameVolSliceProjection)frames.ElementAt(2);
            SliceVolume = (IMediaFrameVolSliceProjection)frames.ElementAt(3);
        }

        private static void ThrowsAnExceptionIfWrongOrientationRectangle(OrientedRectangle orientedRectangle)
        {
            // Only Coronal (ApPa) or Sagittal (lateral) pass. Axial or any other orientation
            // throws.
            if (!IsApPa(orientedRectangle) && !IsLateral(orientedRectangle))
            {
                throw new FenterixInvalidArgumentException("OrientationRectangle is not suitable for CephApPa or CephLateral!");
            }
        }

        private static bool IsApPa(OrientedRectangle orientedRectangle)
        {
            return orientedRectangle.Equals(OrientedRectangle.Coronal);
        }

        private static bool IsLateral(OrientedRectangle orientedRectangle)
        {
            return orientedRectangle.Equals(OrientedRectangle.Sagittal);
        }

        private IEnumerable<IMediaFrameModel> CollectMediaFrames()
        {
            // The fixed order 3D, axial, ceph, slice is the same order that Restore indexes.
            return new List<IMediaFrameModel>
            {
                Perspective3DVolume,
                AxialSliceVolume,
                CephVolume,
                SliceVolume
            };
        }

        #endregion
    }
}
