/*
 * Bundle of services handed to export code: query, settings, media loading, per-media storage and
 * user-input locking, each exposed as a read-only property.
 */
using Evvovik.Api.Planning.V3.Runtime.Media;
using Evvovik.Api.Planning.V3.Runtime.Other;
using Evvovik.Api.Planning.V3.Runtime.QueryService;
using Evvovik.Api.Planning.V3.Runtime.Settings;

namespace Evvovik.Api.Planning.V3.Runtime.AggregationContexts {
  public interface IExportContext {
    IQueryService QueryService { get; }
    ISettingsService SettingsService { get; }
    IMediaFactory MediaFactory { get; }
    IStorageService StorageService { get; }
    IUserInputController UserInputController { get; }
  }
}
