using Evvovik.Api.Planning.V3.Runtime.Media;

namespace Evvovik.Api.Planning.V3.Internal.MediaManagement
{
    /// <summary>
    /// The media factory that locks each media while it loads it; asked for where loaded media must
    /// stay locked until the workspace releases them.
    /// </summary>
    internal interface IMediaFactoryWithLocks : IMediaFactory
    {
    }
}
