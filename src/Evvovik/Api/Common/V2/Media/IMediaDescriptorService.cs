using System.Collections.Generic;

namespace Evvovik.Api.Common.V2.Media
{
  public interface IMediaDescriptorService
  {
    IReadOnlyCollection<IMediaDescriptorSummary> GetDescriptors();
  }
}
