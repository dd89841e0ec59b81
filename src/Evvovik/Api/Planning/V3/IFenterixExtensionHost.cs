/*
 * Host contract handed to a module. It exposes the settings service and offers one Configure
 * method per area. Each of these methods takes an Action over the matching registrar interface, so
 * registration code runs inside a callback rather than holding the registrar directly.
 */
using System;

using Evvovik.Api.Planning.V3.Configuration;
using Evvovik.Api.Planning.V3.Runtime.Settings;

namespace Evvovik.Api.Planning.V3 {
  public interface IFenterixExtensionHost {
    ISettingsService SettingsService { get; }

    void ConfigureMedia(Action<IMediaRegistrar> registerMedia);
    void ConfigureWorkspaces(Action<IWorkspaceAndPhaseRegistrar> registerWorkspace);
    void ConfigureShell(Action<IShellRegistrar> registerShell);
    void ConfigureExport(Action<IExportRegistrar> registerExport);
    void ConfigureSettings(Action<ISettingsRegistrar> registerSettings);
  }
}
