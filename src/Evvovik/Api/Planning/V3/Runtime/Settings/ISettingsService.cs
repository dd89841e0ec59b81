/*
 * Extends the gateway with change registration: the callback receives an ISystemSettings, and
 * registering returns an IDisposable handle.
 */
using System;

namespace Evvovik.Api.Planning.V3.Runtime.Settings {
  public interface ISettingsService : ISettingsGateway {
    IDisposable RegisterForChange(Action<ISystemSettings> callback);
  }
}
