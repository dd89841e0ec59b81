/*
 * A narrower bundle than the export context, with the same query, storage, settings and user-input
 * members but no media factory.
 */
using Evvovik.Api.Planning.V3.Runtime.Other;
using Evvovik.Api.Planning.V3.Runtime.QueryService;
using Evvovik.Api.Planning.V3.Runtime.Settings;

namespace Evvovik.Api.Planning.V3.Runtime.AggregationContexts {
  public interface IMediaContext {
    IQueryService QueryService { get; }
    IStorageService StorageService { get; }
    ISettingsService SettingsService { get; }
    IUserInputController UserInputController { get; }
  }
}
