/*
 * Holds one extension media summary, optionally tied to an anchor summary, on top of the container
 * context given to the base class. GetInfo describes the container by the extension summary, and
 * GetContainingSummaries yields that same summary. The anchor is kept apart from the contents and
 * only shows through IsAnchored.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;

namespace VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    /// <inheritdoc cref="IExtensionContainer" />
    internal class ExtensionContainer : MediaSummaryContainerBase, IExtensionContainer
	{
		public ExtensionContainer(ExtensionMediaSummary mediaSummary, TypedMediaSummary anchor, ContainerContext containerContext) : base(containerContext)
		{
			MediaSummary = mediaSummary;
			// A null anchor is accepted, and it makes IsAnchored false.
			Anchor = anchor;
		}

		/// <inheritdoc cref="IExtensionContainer.MediaSummary" />
		public ExtensionMediaSummary MediaSummary { get; private set; }

		/// <inheritdoc cref="IExtensionContainer.Anchor" />
		public TypedMediaSummary Anchor { get; private set; }
		/// <inheritdoc cref="IExtensionContainer.IsAnchored" />
		public bool IsAnchored => Anchor != null;
		
		protected override ContainerInfo GetInfo()
		{
			return new ContainerInfo(MediaSummary, this);
		}

		public override IEnumerable<IMediaSummary> GetContainingSummaries()
		{
			// The anchor is left out here, so anchored and unanchored containers yield the same
			// summaries.
			return this.MediaSummary.AsEnumerable();
		}
	}
}
