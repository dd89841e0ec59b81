using Evvovik.Api.Common.V1.Media;

namespace Evvovik.Api.Common.V1.Internal.Media
{
    /// <summary>
    /// Internal fallback, when something unknown is registered.
    /// </summary>
    internal class UnknownContainer : IMediaContainer
    { }
}
