/*
 * Returns a read-only collection of media descriptor summaries.
 */
using System.Collections.Generic;

namespace Evvovik.Api.Common.V1.Media
{
  public interface IMediaDescriptorService
  {
    IReadOnlyCollection<IMediaDescriptorSummary> GetDescriptors();
  }
}
