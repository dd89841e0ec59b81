/*
 * Collects view filter registrations from API clients and later turns each one into a
 * WrappingViewFilterFactory, registered in the container under the filter's key. Only one
 * registrar may exist per process. It is held in a static field so the static deserialization
 * lookup can find factories by key. RegisterFilter validates and stores entries, and
 * RegisterFiltersInFenterix must run afterwards for those filters to get factories.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Api.Common.V2.Shell;
using Evvovik.Api.Common.V2.ViewFilter;

namespace Evvovik.Api.Common.V2.Internal.ViewFilter
{
    internal class ViewFilterRegistrar : IViewFilterRegistrar
    {
        /// <summary>
        /// Guards the check-and-set of _singleton so that two registrars built at once on different
        /// threads cannot both pass the null check.
        /// </summary>
        private static readonly object SingletonCreationLock = new object();
        private static ViewFilterRegistrar _singleton;

        private readonly IFenterixContainer _fenterixContainer;
        private readonly ILoggerService _loggerService;
        private readonly IControlFactory _controlFactory;
        private readonly List<FilterRegistrationInfo> _filterRegistrationInfo = new List<FilterRegistrationInfo>();
        private readonly List<WrappingViewFilterFactory> _viewFilterFactories = new List<WrappingViewFilterFactory>();

        /// <summary>
        /// Single throws when no factory or more than one factory has this key, and the lookup
        /// fails while no registrar has been built or before RegisterFiltersInFenterix has run.
        /// </summary>
        internal static WrappingViewFilterFactory GetViewFilterFactoryForDeserialization(string filterKey)
            => _singleton._viewFilterFactories.Single(it => it.Key == filterKey);

        public ViewFilterRegistrar(IFenterixContainer fenterixContainer, ILoggerService loggerService, IControlFactory controlFactory)
        {
            _fenterixContainer = fenterixContainer;
            _loggerService = loggerService;
            _controlFactory = controlFactory;

            // A second construction throws even if the first registrar is no longer used, because
            // nothing shown here resets _singleton.
            lock (SingletonCreationLock)
            {
                if (_singleton != null)
                    throw new System.Exception($"{nameof(ViewFilterRegistrar)} singleton is already instanciated.");

                _singleton = _singleton ?? this;
            }
        }

        /// <inheritdoc />
        public IReadOnlyCollection<FilterRegistrationInfo> FilterInfos => _filterRegistrationInfo;

        /// <inheritdoc />
        public void RegisterFilter(FilterRegistrationInfo filterInfo)
        {
            // A null filter, a blank key or a missing factory delegate fails here, before anything
            // is stored. Duplicate keys are accepted, but they later make the deserialization
            // lookup throw for that key.
            Assertion.NotNull(filterInfo, () => filterInfo);
            Assertion.NotNullOrWhiteSpace(filterInfo.FilterKey, () => filterInfo.FilterKey);
            Assertion.NotNull(filterInfo.FilterFactoryWithParams, () => filterInfo.FilterFactoryWithParams);

            _filterRegistrationInfo.Add(filterInfo);
        }

        internal void RegisterFiltersInFenterix()
        {
            // Only registrations stored before this call get a factory from it.
            foreach (var filterInfo in _filterRegistrationInfo)
            {
                var viewFilterFactory = new WrappingViewFilterFactory(_controlFactory, filterInfo, _loggerService);

                _viewFilterFactories.Add(viewFilterFactory);
                // The closure captures this iteration's factory, so the container hands back that
                // same instance for its key.
                _fenterixContainer.Fluent(configuration => configuration.Register(() => viewFilterFactory).AddToRoles<VelnoLin.Business.MediaManagement.Contracts.Filters.IFenterixFilterFactory<VelnoLin.Business.MediaManagement.Contracts.Filters.IFenterixViewFilter>>(filterInfo.FilterKey));
            }
        }
    }
}
