namespace Evvovik.Api.Common.V1.Internal.MediaUi
{
    /// <summary>
    /// Common base for the frame types returned through the programming interface.
    /// </summary>
    internal abstract class MediaFrame : Evvovik.Api.Common.V1.MediaUi.IMediaFrame
    {
    }
}
