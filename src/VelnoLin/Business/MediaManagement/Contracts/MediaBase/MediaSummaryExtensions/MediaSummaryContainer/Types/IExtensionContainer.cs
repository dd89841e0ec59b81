/*
 * Container wrapping one extension summary and an anchor summary, with IsAnchored reporting
 * whether the extension has an anchor.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    public interface IExtensionContainer : IMediaSummaryContainer
    {
        ExtensionMediaSummary MediaSummary { get; }

        TypedMediaSummary Anchor { get; }

        bool IsAnchored { get; }
    }
}
