/*
 * Groups a surface summary with an optional mesh and an optional texture sequence, and remembers
 * the summary the container was built from. The constructor requires at least a surface or a
 * texture sequence. GetInfo identifies the container by Surface, and GetContainingSummaries yields
 * all three parts. WasCreatedFrom lets callers match a container back to its source summary.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using VelnoLin.Tools;

namespace VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
	/// <inheritdoc cref="ISurfaceContainer" />
	internal class SurfaceContainer : MediaSummaryContainerBase, ISurfaceContainer
	{
		private readonly TypedMediaSummary _parentSummary;
		private SurfaceMediaSummary _surface;
		private MeshMediaSummary _mesh;
		private TextureSequenceMediaSummary _textureSequence;

		public SurfaceContainer(
			TypedMediaSummary parentSummary,
			SurfaceMediaSummary surface,
			[MustBeNull] MeshMediaSummary mesh,
			[MustBeNull] TextureSequenceMediaSummary textureSequence,
			ContainerContext containerContext)
			: base (containerContext)
		{
			// Rejects only the case where surface and textureSequence are both null. Surface-only,
			// texture-only and complete sets pass, whether or not a mesh is given.
			Ensure.Arguable(() => surface != null || textureSequence != null, $"Either a {nameof(surface)} or {nameof(textureSequence)} must be provided.");
			_parentSummary = parentSummary;
			Surface = surface;
			Mesh = mesh;
			TextureSequence = textureSequence;
		}

		/// <inheritdoc cref="ISurfaceContainer.Surface" />
		public SurfaceMediaSummary Surface
		{
			get => _surface;
			private set => _surface = value;
		}

		/// <inheritdoc cref="ISurfaceContainer.Mesh" />
		[MustBeNull]
		public MeshMediaSummary Mesh
		{
			get => _mesh;
			private set => _mesh = value;
		}

		/// <inheritdoc cref="ISurfaceContainer.TextureSequence" />
		[MustBeNull]
		public TextureSequenceMediaSummary TextureSequence
		{
			get => _textureSequence;
			private set => _textureSequence = value;
		}
		
		/// <inheritdoc cref="MediaSummaryContainerBase.GetInfo" />
		protected override ContainerInfo GetInfo()
		{
			return new ContainerInfo(Surface, this);
		}

		public override IEnumerable<IMediaSummary> GetContainingSummaries()
		{
			// All three slots are always returned. For example, a surface without a mesh gives
			// null as the second entry, so callers must skip nulls.
			return new IMediaSummary [] {Surface, Mesh, TextureSequence};
		}

		internal bool WasCreatedFrom(TypedMediaSummary potentialParentSummary)
		{
			// Compares the given summary with the parent stored at construction, using the ==
			// operator of TypedMediaSummary.
			return _parentSummary == potentialParentSummary;
		}
	}
}
