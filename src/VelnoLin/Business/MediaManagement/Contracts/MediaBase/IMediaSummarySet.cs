/*
 * Wraps a read-only collection of media summaries.
 */
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    public interface IMediaSummarySet
    {
        IReadOnlyCollection<IMediaSummary> Summaries { get; }
    }
}
