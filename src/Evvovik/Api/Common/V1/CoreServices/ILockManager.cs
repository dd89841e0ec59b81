/*
 * Registers a callback receiving IDeprivedLocksInfo; the returned IDisposable is the
 * registration's handle.
 */
using System;

namespace Evvovik.Api.Common.V1.CoreServices
{
  public interface ILockManager
  {
    IDisposable RegisterLocksDeprivedCallback(Action<IDeprivedLocksInfo> callback);
  }
}
