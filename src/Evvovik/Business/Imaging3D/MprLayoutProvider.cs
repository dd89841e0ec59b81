/*
 * Builds the four-frame MPR layout from one volume: a perspective 3D frame and axial, coronal and
 * sagittal planar slice frames. The provider is its own layout, and MediaFrames builds a new list
 * from the four properties on each access. That list is always in the order 3D, axial, coronal,
 * sagittal, and it holds nulls before Create or Restore has run. Create adds a focus point
 * annotation to each slice and a red-bordered rectangle per slice to the 3D frame. Restore
 * reassigns the properties from an existing list in the same order, and CanCreate and
 * CalcCreateMemCost ask the factory about the same four frames.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Memory;
using Evvovik.Business.Imaging3D.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;

namespace Evvovik.Business.Imaging3D
{
    internal class MprLayoutProvider : LayoutProviderBase, IImaging3DLayoutProvider<IMprLayout>, IMprLayout
    {
        public MprLayoutProvider(ISidexisMediaFrameFactory frameFactory, ILoggerService loggerService) : base(frameFactory, loggerService)
        {
        }
        
        public Imaging3DLayoutModus Modus => Imaging3DLayoutModus.Mpr;

        public double MinWidth => SharedProperties.MinMediaFrameWidth;

        public double MinHeight => SharedProperties.MinMediaFrameHeight;

        /// <summary>
        /// Not cached: each read returns a new list of the current property values.
        /// </summary>
        public IEnumerable<IMediaFrameModel> MediaFrames => CollectMediaFrames();

        public IMediaFrameVol3DModel Perspective3DVolume { get; private set; }

        public IMediaFrameVolSliceProjection AxialSliceVolume { get; private set; }
      
        public IMediaFrameVolSliceProjection CoronalSliceVolume { get; private set; }
        
        public IMediaFrameVolSliceProjection SagittalSliceVolume { get; private set; }
        
        /// <summary>
        /// The layout and its provider are the same object, so layout properties reflect the latest
        /// Create or Restore.
        /// </summary>
        public IMprLayout Layout => this;

        public IEnumerable<IMediaFrameModel> Create(IVolumeModel volume)
        {
            // If any step throws FenterixBaseException, all four properties are reset to null and
            // the exception is rethrown. Any other exception type leaves the frames that were
            // already assigned in place.
            try
            {
                Perspective3DVolume = _frameFactory.CreatePerspective3DFrame(volume);
                AxialSliceVolume = _frameFactory.CreatePlanarFrame(volume, (MFTypePlanar)MFTypes.PlanarSliceAxial);
                CoronalSliceVolume = _frameFactory.CreatePlanarFrame(volume, (MFTypePlanar)MFTypes.PlanarSliceCoronal);
                SagittalSliceVolume = _frameFactory.CreatePlanarFrame(volume, (MFTypePlanar)MFTypes.PlanarSliceSagittal);

                // set focus point visibility
                TryAddAnnotation(AxialSliceVolume, new FocusPointAnnotationModel(false, false, false, focusPointLineCenterOffset: 10, focusPointInteractionLineMaxLength: 40));
                // Each slice gets its own focus point model with the same offsets of 10 and 40.
                // Sagittal passes true for the first two flags, while axial and coronal pass
                // false.
                TryAddAnnotation(CoronalSliceVolume, new FocusPointAnnotationModel(false, false, false, focusPointLineCenterOffset: 10, focusPointInteractionLineMaxLength: 40));
                TryAddAnnotation(SagittalSliceVolume, new FocusPointAnnotationModel(true, true, false, focusPointLineCenterOffset: 10, focusPointInteractionLineMaxLength: 40));
            
                // we need to apply some annotations to the 3d volume
                TryAddAnnotation(Perspective3DVolume, CreateRectangleAnnotationModel(AxialSliceVolume, RectangleAnnotationAppearance.RedBorder));
                // Each rectangle on the 3D frame refers to one slice frame through its Guid and
                // slice, so the 3D frame carries three rectangles, one per slice.
                TryAddAnnotation(Perspective3DVolume, CreateRectangleAnnotationModel(SagittalSliceVolume, RectangleAnnotationAppearance.RedBorder));
                TryAddAnnotation(Perspective3DVolume, CreateRectangleAnnotationModel(CoronalSliceVolume, RectangleAnnotationAppearance.RedBorder));

                // Padding of 5 is set on all four frames only after the annotations have been
                // added.
                CollectMediaFrames().ForEach(mf => mf.Padding = 5);
            }
            catch (VelnoLin.Infrastructure.Core.Exceptions.FenterixBaseException)
            {
                Perspective3DVolume = null;
                AxialSliceVolume = null;
                CoronalSliceVolume = null;
                SagittalSliceVolume = null;
                throw;
            }
            // Returns a new list of the same four frames in the fixed order.
            return CollectMediaFrames();
        }
        
        public bool CanCreate(IVolumeContainer volumeContainer)
        {
            // Evaluation stops at the first frame the factory cannot create, so later checks are
            // skipped.
            return _frameFactory.CanCreatePerspective3DFrame(volumeContainer)
                   && _frameFactory.CanCreatePlanarFrame(volumeContainer, (MFTypePlanar)MFTypes.PlanarSliceAxial)
                   && _frameFactory.CanCreatePlanarFrame(volumeContainer, (MFTypePlanar)MFTypes.PlanarSliceCoronal)
                   && _frameFactory.CanCreatePlanarFrame(volumeContainer, (MFTypePlanar)MFTypes.PlanarSliceSagittal);
        }
        
        public IEnumerable<MemCostToken> CalcCreateMemCost(IVolumeModel volume)
        {
            // Tokens from the four calls are combined in the same order Create builds the frames;
            // the factory is called at once, but the concatenation is only enumerated later.
            return _frameFactory.CalcMemCostCreatePerspective3DFrame(volume)
                .Concat(_frameFactory.CalcMemCostCreatePlanarFrame(volume, (MFTypePlanar)MFTypes.PlanarSliceAxial))
                .Concat(_frameFactory.CalcMemCostCreatePlanarFrame(volume, (MFTypePlanar)MFTypes.PlanarSliceCoronal))
                .Concat(_frameFactory.CalcMemCostCreatePlanarFrame(volume, (MFTypePlanar)MFTypes.PlanarSliceSagittal));
        }

        /// <summary>
        /// Requires at least four frames in the order 3D, axial, coronal, sagittal. Fewer frames
        /// throw ArgumentOutOfRangeException, mismatched types throw InvalidCastException, and
        /// extra frames are ignored. Annotations and padding are not reapplied.
        /// </summary>
        public void Restore(IEnumerable<IMediaFrameModel> mediaFrameModels)
        {
            // A list is used as is; any other sequence is materialised once so that ElementAt does
            // not re-enumerate it four times.
            var enumerable = mediaFrameModels as IList<IMediaFrameModel> ?? mediaFrameModels.ToList();
            Perspective3DVolume = (IMediaFrameVol3DModel)enumerable.ElementAt(0);
            AxialSliceVolume = (IMediaFrameVolSliceModel)enumerable.ElementAt(1);
            CoronalSliceVolume = (IMediaFrameVolSliceModel)enumerable.ElementAt(2);
            SagittalSliceVolume = (IMediaFrameVolSliceModel)enumerable.ElementAt(3);
        }
       
        private IEnumerable<IMediaFrameModel> CollectMediaFrames()
        {
            return new List<IMediaFrameModel>
            {
                Perspective3DVolume, AxialSliceVolume, CoronalSliceVolume, SagittalSliceVolume
            };
        }
    }
}
