using Evvovik.Api.Common.V2.Media;

namespace Evvovik.Api.Common.V2.Internal.Media
{
    /// <summary>
    /// Internal fallback, when something unknown is registered.
    /// </summary>
    internal class UnknownContainer : IMediaContainer
    { }
}
