/*
 * Merges a volume container and a surface container into one view. Scan and volume come from the
 * volume container, and mesh and texture sequence come from the surface container. These values
 * are read once in the constructor. GetInfo identifies the container by its volume, and
 * GetContainingSummaries lists the volume, mesh and texture sequence.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using VelnoLin.Tools;

namespace VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
	/// <inheritdoc cref="IVolumeWithSurfaceContainer" />
	internal class VolumeWithSurfaceContainer : MediaSummaryContainerBase, IVolumeWithSurfaceContainer
	{
		public VolumeWithSurfaceContainer(IVolumeContainer volumeContainer, ISurfaceContainer surfaceContainer, ContainerContext containerContext, IReadOnlyCollection<IProjectionContainer> volumeProjectionLinks) : base(containerContext)
		{
			// A null volumeContainer or surfaceContainer throws on these member accesses.
			Scan = volumeContainer.Scan;
			// The links come from their own argument, not from volumeContainer. Unlike in
			// VolumeContainer, no SetParentLink call is made on them here.
			VolumeProjectionLinks = volumeProjectionLinks;
			// The surface summary itself is not taken over; only the mesh and texture sequence
			// are, and either of them may be null.
			Mesh = surfaceContainer.Mesh;
			TextureSequence = surfaceContainer.TextureSequence;
			Volume = volumeContainer.Volume;
		}
		
		/// <inheritdoc cref="IVolumeContainer.Scan" />
		public XRay3DScanMediaSummary Scan { get; private set; }

		/// <inheritdoc cref="IVolumeContainer.Volume" />
		public VolumeMediaSummary Volume { get; private set; }

		/// <inheritdoc cref="ISurfaceContainer.Mesh" />
		[MustBeNull]
		public MeshMediaSummary Mesh { get; private set; }
		
		/// <inheritdoc cref="ISurfaceContainer.TextureSequence" />
		[MustBeNull]
		public TextureSequenceMediaSummary TextureSequence { get; private set; }
		
		/// <inheritdoc cref="IVolumeContainer.VolumeProjectionLinks" />
		public IReadOnlyCollection<IProjectionContainer> VolumeProjectionLinks { get; private set; }

		/// <inheritdoc cref="MediaSummaryContainerBase.GetInfo" />
		protected override ContainerInfo GetInfo()
		{
			return new ContainerInfo(Volume, this);
		}

		public override IEnumerable<IMediaSummary> GetContainingSummaries()
		{
			// When Mesh or TextureSequence is null, the array keeps its slot but holds null there.
			return new IMediaSummary [] {Volume, Mesh, TextureSequence};
		}
	}
}
