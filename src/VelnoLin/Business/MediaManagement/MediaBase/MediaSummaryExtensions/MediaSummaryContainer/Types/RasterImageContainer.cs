/*
 * Pairs a raster image summary with a scan summary, both set at construction. The raster image is
 * what GetInfo uses to identify the container and what GetContainingSummaries yields. The scan is
 * reachable only through TryGetScan.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;

namespace VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
	/// <inheritdoc cref="IRasterImageContainer" />
	internal class RasterImageContainer : MediaSummaryContainerBase, IRasterImageContainer
	{
		/// <summary>
		/// This field is readonly and never checked, so it can be null, and TryGetScan passes that
		/// null on to the caller.
		/// </summary>
		private readonly ScanMediaSummary _scanMediaSummary;
		private RasterImageMediaSummary _rasterImage;

		/// <summary>
		/// Required to store the derived relationships for <see cref="RasterImageMediaSummary"/>s.
		/// </summary>
		public RasterImageContainer(ScanMediaSummary scanMediaSummary, RasterImageMediaSummary rasterImage, ContainerContext containerContext) : base(containerContext)
		{
			_scanMediaSummary = scanMediaSummary;
			RasterImage = rasterImage;
		}

		/// <inheritdoc cref="IRasterImageContainer.RasterImage" />
		public RasterImageMediaSummary RasterImage
		{
			get => _rasterImage;
			// Only the constructor uses this setter, so the image stays the same after
			// construction.
			private set => _rasterImage = value;
		}

		/// <inheritdoc cref="IRasterImageContainer.TryGetScan" />
		public ScanMediaSummary TryGetScan()
		{
			return _scanMediaSummary;
		}

		/// <inheritdoc cref="MediaSummaryContainerBase.GetInfo" />
		protected override ContainerInfo GetInfo()
		{
			return new ContainerInfo(RasterImage, this);
		}

		public override IEnumerable<IMediaSummary> GetContainingSummaries()
		{
			// The scan is not included, so callers enumerating the contents see only the raster
			// image.
			return RasterImage.AsEnumerable();
		}
	}
}
