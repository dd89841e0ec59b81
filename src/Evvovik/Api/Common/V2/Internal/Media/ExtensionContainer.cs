/*
 * Pairs an extension media summary with the media summary it is anchored to. Both are set once at
 * construction and can only be read afterwards.
 */
namespace Evvovik.Api.Common.V2.Internal.Media
{
    class ExtensionContainer
        : Evvovik.Api.Common.V2.Media.IExtensionContainer
    {
        public ExtensionContainer(Evvovik.Api.Common.V2.Media.IExtensionMediaSummary mediaSummary, Evvovik.Api.Common.V2.Media.IMediaSummary anchor)
        {
            MediaSummary = mediaSummary;
            Anchor = anchor;
        }

        public V2.Media.IExtensionMediaSummary MediaSummary { get; }

        public V2.Media.IMediaSummary Anchor { get; }
    }
}
