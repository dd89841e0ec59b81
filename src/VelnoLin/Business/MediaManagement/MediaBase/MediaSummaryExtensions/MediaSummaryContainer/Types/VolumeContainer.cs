/*
 * Ties a 3D X-ray scan summary to a volume summary and to the projection containers linked to that
 * volume. The constructor points each projection container back at this container through
 * SetParentLink before storing the collection. GetInfo and GetContainingSummaries both rest on the
 * volume alone.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using VelnoLin.Tools;

namespace VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
	/// <inheritdoc cref="IVolumeContainer" />
	internal class VolumeContainer : MediaSummaryContainerBase, IVolumeContainer
	{
		public VolumeContainer(XRay3DScanMediaSummary scan, VolumeMediaSummary volume, ContainerContext containerContext, IReadOnlyCollection<ProjectionContainer> volumeProjectionLinks) : base(containerContext)
		{
			Scan = scan;
			// A null collection throws here when the foreach enumerates it. An empty collection
			// just leaves the container with no links.
			foreach (ProjectionContainer projectionContainer in volumeProjectionLinks)
			{
				projectionContainer.SetParentLink(this);
			}
			Volume = volume;
			// The ProjectionContainer collection is exposed as
			// IReadOnlyCollection<IProjectionContainer> through interface covariance, so callers
			// see the same objects.
			VolumeProjectionLinks = volumeProjectionLinks;
		}
		
		/// <inheritdoc cref="IVolumeContainer.Scan" />
		public XRay3DScanMediaSummary Scan { get; }
		
		/// <inheritdoc cref="IVolumeContainer.Volume" />
		public VolumeMediaSummary Volume { get; }

		/// <inheritdoc cref="IVolumeContainer.VolumeProjectionLinks" />
		public IReadOnlyCollection<IProjectionContainer> VolumeProjectionLinks { get; }

		/// <inheritdoc cref="MediaSummaryContainerBase.GetInfo" />
		protected override ContainerInfo GetInfo()
		{
			return new ContainerInfo(Volume, this);
		}
		
		public override IEnumerable<IMediaSummary> GetContainingSummaries()
		{
			return Volume.AsEnumerable();
		}
	}
}
