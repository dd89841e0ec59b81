/*
 * Server-side metadata migration, offered as a synchronous and an asynchronous call. Both receive
 * the same logger, domain model query service, namespace definer and locator, settings gateway and
 * application services endpoint string.
 */
using Evvovik.Api.Common.V1.CoreServices;
using Evvovik.Api.Common.V1.Metadata;
using Evvovik.Api.Common.V1.ServerMigration;
using Evvovik.Api.Common.V1.Settings;

namespace Evvovik.Api.Common.V1
{
  public interface IServerMigrationStub
  {
    void MigrateMetadataSync(ILogger logger, IDomainModelQueryService domainModelQueryService,
      INamespaceDefiner namespaceDefiner, INamespaceLocator namespaceLocator, ISettingsGateway settingsGateway, string appServicesEndpoint);

    void MigrateMetadataAsync(ILogger logger, IDomainModelQueryService domainModelQueryService,
      INamespaceDefiner namespaceDefiner, INamespaceLocator namespaceLocator, ISettingsGateway settingsGateway, string appServicesEndpoint);
  }
}
