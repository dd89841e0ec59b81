namespace Evvovik.Api.Common.V1.Internal.MediaUi
{
    /// <summary>
    /// A frame of a kind that the V1 API does not describe; it adds no members.
    /// </summary>
    internal class UnknownMediaFrame : MediaFrame
    {
    }
}
