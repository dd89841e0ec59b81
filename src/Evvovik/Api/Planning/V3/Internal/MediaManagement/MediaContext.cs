/*
 * Bundles the query, storage, settings and user-input services into one object that is passed to
 * code working with media. It is built once from the constructor arguments and has no behavior of
 * its own.
 */
using Evvovik.Api.Planning.V3.Runtime.AggregationContexts;
using Evvovik.Api.Planning.V3.Runtime.Other;
using Evvovik.Api.Planning.V3.Runtime.QueryService;
using Evvovik.Api.Planning.V3.Runtime.Settings;

namespace Evvovik.Api.Planning.V3.Internal.MediaManagement
{
    internal class MediaContext : IMediaContext
    {
        public MediaContext(IQueryService queryService, IStorageService storageService, ISettingsService settingsService, IUserInputController userInputController)
        {
            QueryService = queryService;
            StorageService = storageService;
            SettingsService = settingsService;
            UserInputController = userInputController;
        }

        /// <inheritdoc />
        public IQueryService QueryService { get; private set; }

        /// <inheritdoc />
        public IStorageService StorageService { get; private set; }

        /// <inheritdoc />
        public ISettingsService SettingsService { get; private set; }

        /// <inheritdoc />
        public IUserInputController UserInputController { get; private set; }
    }
}
