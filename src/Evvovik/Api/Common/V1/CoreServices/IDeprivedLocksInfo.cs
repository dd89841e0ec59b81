/*
 * Media Guid and client friendly name handed to lock-deprived callbacks.
 */
using System;

namespace Evvovik.Api.Common.V1.CoreServices
{
  public interface IDeprivedLocksInfo
  {
    Guid DeprivedMediaGuid { get; }
    string ClientFriendlyName { get; }
  }
}
