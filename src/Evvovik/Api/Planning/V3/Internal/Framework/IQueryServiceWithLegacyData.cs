using Evvovik.Api.Planning.V3.Runtime.QueryService;

namespace Evvovik.Api.Planning.V3.Internal.Framework
{
    /// <summary>
    /// The query service that also reads the older scan metadata of a volume; asked for where a
    /// workspace decides about media with their legacy data.
    /// </summary>
    internal interface IQueryServiceWithLegacyData : IQueryService
    {
    }
}
