/*
 * Adds no members; only tags a media frame as IUnknownMediaFrame.
 */
using Evvovik.Api.Common.V2.MediaFrame;

namespace Evvovik.Api.Common.V2.Internal.MediaFrame
{
    internal class UnknownMediaFrame : MediaFrame, IUnknownMediaFrame
    {
    }
}
