using System;

namespace Evvovik.Api.Common.V2.CoreServices
{
  public interface IDeprivedLocksInfo
  {
    Guid DeprivedMediaGuid { get; }
    string ClientFriendlyName { get; }
  }
}
