/*
 * Implements IExportContext as a plain holder of five runtime services handed in at construction,
 * with no behaviour of its own. No argument is checked for null, so a missing service shows up
 * only when a caller uses that property.
 */
namespace Evvovik.Api.Planning.V3.Internal.Export.Custom
{
    using Runtime.AggregationContexts;
    using Runtime.Media;
    using Runtime.Other;
    using Runtime.QueryService;
    using Runtime.Settings;

    internal class ExportContext : IExportContext
    {
        #region Constructors and Destructors

        public ExportContext(IQueryService queryService, IMediaFactory mediaFactory, IStorageService storageService, ISettingsService settingsService, IUserInputController userInputController)
        {
            SettingsService = settingsService;
            UserInputController = userInputController;
            StorageService = storageService;
            QueryService = queryService;
            MediaFactory = mediaFactory;
        }

        #endregion Constructors and Destructors

        #region IExportContext Members

        /// <summary>
        /// Private setters keep each service fixed after construction.
        /// </summary>
        public IQueryService QueryService { get; private set; }

        public IMediaFactory MediaFactory { get; private set; }

        public IStorageService StorageService { get; private set; }

        public ISettingsService SettingsService { get; private set; }

        public IUserInputController UserInputController { get; private set; }

        #endregion IExportContext Members
    }
}
