/*
 * Builds WrappingViewFilter instances for one registered filter key, both for the platform's
 * filter creation and for deserialization.
 */
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Api.Common.V2.Shell;
using Evvovik.Api.Common.V2.ViewFilter;

namespace Evvovik.Api.Common.V2.Internal.ViewFilter
{
    internal class WrappingViewFilterFactory : IFenterixFilterFactory<IFenterixViewFilter>
    {
        private readonly ILoggerService _loggerService;
        private readonly IControlFactory _controlFactory;
        private readonly FilterRegistrationInfo _filterRegistrationInfo;

        public WrappingViewFilterFactory(IControlFactory controlFactory, FilterRegistrationInfo filterRegistrationInfo, ILoggerService loggerService)
        {
            _controlFactory = controlFactory;
            _filterRegistrationInfo = filterRegistrationInfo;
            _loggerService = loggerService;
        }

        public string Name => _filterRegistrationInfo.FilterKey;
        public string Key => _filterRegistrationInfo.FilterKey;

        public IFenterixViewFilter CreateFilter(IFilterHandle filterHandle) => CreateFilterInternal(filterHandle);

        /// <summary>
        /// The updater exists before the API filter, so the client factory can keep it, but it
        /// points at the wrapper only once the wrapper is built. Calling InvalidateFilter inside
        /// FilterFactoryWithParams would find no associated filter.
        /// </summary>
        internal WrappingViewFilter CreateFilterInternal(IFilterHandle filterHandle)
        {
            var filterUpdater = new FilterUpdater();
            var viewFilter = _filterRegistrationInfo.FilterFactoryWithParams(filterUpdater);
            var wrappingViewFilter = new WrappingViewFilter(_loggerService, _controlFactory, filterHandle, viewFilter);
            filterUpdater.AssociatedFilter = wrappingViewFilter;

            // Only generic handles carry saved parameters here. Deserialized instances get their
            // parameters from the mapper action instead.
            if (filterHandle is GenericFilterHandle genericHandle)
            {
                viewFilter.Restore(genericHandle.SerializedParams);
            }

            return wrappingViewFilter;
        }
    }
}
