/*
 * Empty abstract base that lets internal frame types expose the public IMediaFrame interface.
 */
namespace Evvovik.Api.Common.V2.Internal.MediaFrame
{
    internal abstract class MediaFrame : Evvovik.Api.Common.V2.MediaFrame.IMediaFrame
    {
    }
}
