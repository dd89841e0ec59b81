/*
 * Implements ISidexisMediaFrameFactory with methods that do no work. Every capability check
 * answers false, and every factory, type lookup and copy method returns null.
 * AddDefaultAnnotations leaves the frame as it is. A caller that asks a Can method before creating
 * therefore never reaches a creation path. Each memory cost method reports no tokens, and one of
 * them returns null instead of a sequence.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Extensions.Memory;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;

namespace WELVEZA.Dummies
{
	public class SidexisMediaFrameFactoryDummy : ISidexisMediaFrameFactory
	{
		/// <summary>
		/// Both overloads return null for any model and any proposed type, so no media frame type
		/// is ever determined.
		/// </summary>
		public MFType TryDetermineMFType(IMediaBaseModel baseModel)
		{
			return null;
		}

		public MFType TryDetermineMFType(IMediaBaseModel baseModel, MFType type)
		{
			return null;
		}

		/// <summary>
		/// Returns null for every volume, so no panorama inspector is built.
		/// </summary>
		public IMediaFramePanoramaInspectorModel CreatePanoramaInspector(IVolumeModel model)
		{
			return null;
		}

		/// <summary>
		/// Reports failure without reading or changing the model, so the frame keeps its current
		/// type.
		/// </summary>
		public bool TryChangeMediaFrameType(IMediaFrameModel model, MFType type)
		{
			return false;
		}

		/// <summary>
		/// Each CanCreateFrame overload answers false whatever container, model or type is passed.
		/// </summary>
		public bool CanCreateFrame(IMediaSummaryContainer mediaSummaryContainer)
		{
			return false;
		}

        public bool CanCreateFrame(IMediaBaseModel model)
        {
            return false;
        }

        /// <summary>
        /// The yield break makes this an iterator. It returns a non-null sequence that yields zero
        /// tokens, so a summed cost comes to zero. The other yield-break cost methods below behave
        /// the same way.
        /// </summary>
        public IEnumerable<MemCostToken> CalcMemCostCreateFrame(IMediaBaseModel model)
        {
            yield break;
        }

        public IMediaFrameModel CreateFrame(IMediaBaseModel model)
		{
			return null;
		}

		public bool CanCreateFrame(IMediaSummaryContainer mediaSummaryContainer, MFType type)
		{
			return false;
		}

		public bool CanCreateFrame(IMediaBaseModel model, MFType type)
		{
			return false;
		}

        public IEnumerable<MemCostToken> CalcMemCostCreateFrame(IMediaBaseModel model, MFType type)
        {
            yield break;
        }

        public IMediaFrameModel CreateFrame(IMediaBaseModel model, MFType type)
		{
			return null;
		}

		public bool CanCreateRasterImageFrame(IRasterImageModel model)
		{
			return false;
		}

        public IEnumerable<MemCostToken> CalcMemCostCreateRasterImageFrame(IRasterImageModel model)
        {
            yield break;
        }

        public IMediaFrameRasterImageModel CreateRasterImageFrame(IRasterImageModel model)
		{
			return null;
		}

		public bool CanCreatePerspective3DFrame(IVolumeContainer volumeContainer)
		{
			return false;
		}

		public bool CanCreatePerspective3DFrame(IVolumeModel model)
		{
			return false;
		}

        public IEnumerable<MemCostToken> CalcMemCostCreatePerspective3DFrame(IVolumeModel model)
        {
            yield break;
        }

		public IMediaFrameVol3DModel CreatePerspective3DFrame(IVolumeModel model)
		{
			return null;
		}

		public bool CanCreatePlanarFrame(IVolumeContainer volumeContainer, MFTypePlanar type)
		{
			return false;
		}

		public bool CanCreatePlanarFrame(IVolumeModel model, MFTypePlanar type)
		{
			return false;
		}

        public IEnumerable<MemCostToken> CalcMemCostCreatePlanarFrame(IVolumeModel model, MFTypePlanar type)
        {
            yield break;
        }

        public IMediaFrameVolSliceProjection CreatePlanarFrame(IVolumeModel model, MFTypePlanar type)
		{
			return null;
		}

		public bool CanCreatePanoramaFrame(IVolumeContainer volumeContainer)
		{
			return false;
		}

		public bool CanCreatePanoramaFrame(IVolumeModel model)
		{
			return false;
		}

        public IEnumerable<MemCostToken> CalcMemCostCreatePanoramaFrame(IVolumeModel model)
        {
            yield break;
        }

        public IMediaFrameVolPanoramaModel CreatePanoramaFrame(IVolumeModel model)
		{
			return null;
		}

		/// <summary>
		/// Returns null instead of a copy, and the source frame is not read.
		/// </summary>
		public IMediaFrameModel Copy(IMediaFrameModel source)
		{
			return null;
		}

		/// <summary>
		/// The empty body adds no annotations, so the frame comes back unchanged.
		/// </summary>
		public void AddDefaultAnnotations(IMediaFrameModel frame)
		{
		}

		public bool CanCreateSidexisMediaFrameSlice(IVolumeContainer volumeContainer, MFTypePlanar type)
		{
			return false;
		}

        /// <summary>
        /// This method has no yield, so it is not an iterator and the caller receives null itself.
        /// Enumerating the result without a null check throws NullReferenceException.
        /// </summary>
        public IEnumerable<MemCostToken> CalcMemCostCreateSidexisMediaFrameSlice(IVolumeModel model, MFTypePlanar type)
        {
            return null;
        }

        /// <summary>
        /// Returns null for any volume and planar type.
        /// </summary>
        public ISidexisMediaFrameSlice CreateSidexisMediaFrameSlice(IVolumeModel model, MFTypePlanar type)
		{
			return null;
		}
	}
}
