/*
 * Scan media summary carrying the Guid of a linked order, which may be null.
 */
using System;

namespace Evvovik.Api.Common.V1.Media
{
  /// <remarks>API v4.4-FIX23</remarks>
  public interface IScanMediaSummary : IMediaSummary
  {
    Guid? OrderGuid { get; }
  }
}
