/*
 * Module contract with two entry points: one receives a runtime registrar for probing paths, and
 * the other receives the extension host.
 */
using Evvovik.Api.Planning.V3.Configuration;

namespace Evvovik.Api.Planning.V3 {
  public interface IApiClientModule {
    void ConfigureProbingPaths(IRuntimeRegistrar runtimeRegistrar);
    void Configure(IFenterixExtensionHost extensionHost);
  }
}
